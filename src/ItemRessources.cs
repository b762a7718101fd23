using System.Collections;
using UnityEngine;

/// <summary>
/// Resource point: while a unit stands on it, energy flows from energyAmount into the team's
/// energy, rate per tick, one tick every collectingSpeed seconds.
/// </summary>
public class ItemRessources : MonoBehaviour
{
    public float energyAmount = 20;
    [SerializeField] private float collectingSpeed = 1;

    private Item thisItem;
    private IEnumerator coroutineCollect;

    void Awake()
    {
        thisItem = gameObject.GetComponent<Item>();
    }

    /// <summary>
    /// unitObj is not used; the unit's GatherRate comes in as rate.
    /// </summary>
    public void StartCollect(GameObject unitObj, float rate)
    {
        DialogboxManager.Dm.AddMessageStack(new string[] { "300" });
        GameManager.Gm.uIRessourcesAmount.ChargingAnimation(true);
        coroutineCollect = CollectEnergy(rate);
        StartCoroutine(coroutineCollect);
    }

    // Called when the unit leaves the tile.
    public void StopCollect()
    {
        StopCoroutine(coroutineCollect);
        GameManager.Gm.uIRessourcesAmount.ChargingAnimation(false);
    }

    private IEnumerator CollectEnergy(float rate)
    {
        while (energyAmount > 0 && TeamManager.Tm.EnergyCur < TeamManager.Tm.EnergyCap)
        {
            yield return new WaitForSeconds(collectingSpeed);
            // Never more than is left here, nor more than the cap takes.
            float amount = Mathf.Min(rate, energyAmount, TeamManager.Tm.EnergyCap - TeamManager.Tm.EnergyCur);
            energyAmount -= amount;
            TeamManager.Tm.EnergyCur += amount;
        }

        GameManager.Gm.uIRessourcesAmount.ChargingAnimation(false);
        DialogboxManager.Dm.AddMessageStack(new string[] { energyAmount > 0 ? "307" : "304" });
        if (thisItem.scanCard != null)
        {
            thisItem.scanCard.SetStatus();
        }
    }
}
