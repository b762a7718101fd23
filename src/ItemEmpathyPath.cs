using UnityEngine;

/// <summary>
/// One piece of an empathy path; the tower decides whether its whole path is level.
/// </summary>
public class ItemEmpathyPath : MonoBehaviour
{
    public Item thisItem;
    public ItemEmpathyTower empathyTower;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    public void CheckConnection()
    {
        empathyTower.CheckPath(this);
    }
}
