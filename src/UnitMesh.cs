using UnityEngine;

/// <summary>
/// Points of a unit model: where shots leave and land, and the two plugin slots (slot 0 shows on
/// the right, slot 1 on the left).
/// </summary>
public class UnitMesh : MonoBehaviour
{
    public Transform firePoint;
    public Transform impactPoint;
    public Transform plugSlotLeft;
    public Transform plugSlotRight;
}
