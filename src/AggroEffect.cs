/*
 * Shows one of two child effects according to a boolean mode. Each frame it keeps the object
 * turned toward the attacker transform assigned by SetEffect.
 */
using DG.Tweening;
using UnityEngine;

public class AggroEffect : MonoBehaviour
{
    [SerializeField]
    private Transform attackerTransform = default;
    [SerializeField]
    private Transform attackEffect = default;
    [SerializeField]
    private Transform defenseEffect = default;

    public void SetEffect(Transform aTransform, bool aMode){
        attackerTransform = aTransform;
        UpdateEffect(aMode);
    }
    /// <summary>
    /// True activates the attack effect and hides the defense effect, and false does the reverse,
    /// so exactly one of them is shown.
    /// </summary>
    public void UpdateEffect(bool aMode){
        attackEffect.gameObject.SetActive(aMode);
        defenseEffect.gameObject.SetActive(!aMode);
    }
    void Update() {
        // A zero-duration tween turns the object at once toward a point one unit above the
        // attacker.
        transform.DOLookAt(attackerTransform.position + Vector3.up, 0f);        
    }
}
