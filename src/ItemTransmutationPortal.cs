using UnityEngine;
using DG.Tweening;

/// <summary>
/// Effect only: Unit.CompanionLiberation does the work.
/// </summary>
public class ItemTransmutationPortal : MonoBehaviour
{
    public void TiggerTransmutEffect()
    {
        transform.DOPunchPosition(new Vector3(0, 0.5f, 0), 0.8f, 10, 1f);
    }
}
