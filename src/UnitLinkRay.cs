using UnityEngine;

/// <summary>
/// Draws the team link from its unit to unitDatas.linkTarget, hidden while there is none or the
/// target has left the level. Its object is active only on player companions.
/// </summary>
public class UnitLinkRay : MonoBehaviour
{
    [SerializeField] private Unit thisUnit;
    [SerializeField] private LineRenderer linkRay;
    [SerializeField] private LineRenderer alertRay;

    private bool isAlert;

    /// <summary>
    /// In alert the link shows on the alert line instead.
    /// </summary>
    public void ToggleAlert(bool alert)
    {
        isAlert = alert;
    }

    private void LateUpdate()
    {
        GameObject target = thisUnit.unitDatas.linkTarget;
        bool hasLink = target != null && target.activeSelf;

        linkRay.enabled = hasLink && !isAlert;
        alertRay.enabled = hasLink && isAlert;

        if (hasLink)
        {
            LineRenderer ray = isAlert ? alertRay : linkRay;
            ray.SetPosition(0, thisUnit.transform.position);
            ray.SetPosition(1, target.transform.position);
        }
    }
}
