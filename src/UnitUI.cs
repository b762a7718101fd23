using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overhead display of a unit: its team number and its shield and attack pips. Everything is set
/// from InitUnit and SetParam, before Start, so only serialized references are used.
/// </summary>
public class UnitUI : MonoBehaviour
{
    public CanvasGroup numsCanvasGroup;
    [SerializeField] private List<GameObject> nums;

    [SerializeField] private Transform shieldsContainer;
    [SerializeField] private GameObject shieldsPointMarker;

    [SerializeField] private Transform attackContainer;
    [SerializeField] private GameObject attackPointMarker;

    /// <summary>
    /// Shows only the number at index, as the team card does; -1 hides them all.
    /// </summary>
    public void SetNum(int index)
    {
        for (int i = 0; i < nums.Count; i++)
        {
            nums[i].SetActive(i == index);
        }
    }

    public void UpdateShieldRows(int count)
    {
        UpdateRows(shieldsContainer, shieldsPointMarker, count);
    }

    public void UpdateAttackStrengthRows(int count)
    {
        UpdateRows(attackContainer, attackPointMarker, count);
    }

    /// <summary>
    /// Pips are added when missing and then shown or hidden rather than destroyed, so several
    /// updates in one frame never count children whose Destroy is still pending.
    /// </summary>
    private void UpdateRows(Transform container, GameObject marker, int count)
    {
        for (int i = container.childCount; i < count; i++)
        {
            Instantiate(marker, container, false);
        }
        for (int i = 0; i < container.childCount; i++)
        {
            container.GetChild(i).gameObject.SetActive(i < count);
        }
    }
}
