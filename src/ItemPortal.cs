using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Exit of a level. Unit.CheckItemCollision runs the crossing; the portal says whether it works.
/// </summary>
public class ItemPortal : MonoBehaviour
{
    [Header("Settings")]
    public string toLevel;
    public bool isLastPortal;
    public bool isEndOfGame;
    // Global labels that must all be active (e.g. "mainKeyActiveEnergy"); none means it always works.
    [SerializeField] private List<string> requiredLabels = new List<string>();

    private Item thisItem;

    public bool IsOperational
    {
        get { return thisItem.itemDatas.isOperational; }
    }

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    void Start()
    {
        CheckOperationalState();
    }

    /// <summary>
    /// The towers set their flag before calling this.
    /// </summary>
    public void CheckOperationalState()
    {
        bool b = true;
        foreach (string label in requiredLabels)
        {
            b &= SaveManager.Sm.GetGlobalDataItem(label).isActive;
        }
        thisItem.itemDatas.isOperational = b;

        if (thisItem.scanCard != null)
        {
            thisItem.scanCard.SetStatus();
        }
    }

    public void TiggerPortalEffect()
    {
        transform.DOPunchPosition(new Vector3(0, 0.5f, 0), 0.6f, 10, 1f);
    }
}
