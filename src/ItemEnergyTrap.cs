/*
 * Drains the team's shared energy while collecting runs here. StartCollect takes an immediate
 * burst and starts a coroutine that keeps draining until energy reaches zero or StopCollect is
 * called. Sound and particles are switched on and off with it.
 */
using System.Collections;
using UnityEngine;

public class ItemEnergyTrap : MonoBehaviour
{
    [SerializeField] private float collectingSpeed = 1;
    [SerializeField] private float collectingRate = 2;
    [SerializeField] private float collectingBurstFactor = 2;
    [SerializeField] private AudioSource chargingSound;
    [SerializeField] private GameObject collectingParticles;
    private bool collecting;

    private IEnumerator coroutineCollect;

    public void StartCollect(GameObject unitObj){
        collecting = true;
        // The stored coroutine is replaced on each start, so StopCollect stops only the latest
        // one.
        coroutineCollect = CollectEnergy();
        StartCoroutine(coroutineCollect);
        PlayCollectingSound();
        collectingParticles.SetActive(true);
        // burst effect
        CollectBurst();
    }

    public void StopCollect(){
        collecting = false;
        StopCoroutine(coroutineCollect);
        StopCollectingSound();
        collectingParticles.SetActive(false);
    }

    private void CollectBurst(){
        // The burst takes collectingRate × collectingBurstFactor, 4 with the defaults, clamped at
        // zero: energy 3 becomes 0, not -1.
        if (TeamManager.Tm.EnergyCur - (collectingRate * collectingBurstFactor) < 0) {
            TeamManager.Tm.EnergyCur = 0;
        } else {
            TeamManager.Tm.EnergyCur -= collectingRate * collectingBurstFactor;
        }
    }

    private IEnumerator CollectEnergy(){
        // Each pass waits collectingSpeed seconds before draining, so that field is the interval
        // between drains; energy reaching zero ends the loop.
        while(TeamManager.Tm.EnergyCur > 0){
            yield return new WaitForSeconds(collectingSpeed);
            if (TeamManager.Tm.EnergyCur - collectingRate < 0) {
                TeamManager.Tm.EnergyCur = 0;
            } else {
                TeamManager.Tm.EnergyCur -= collectingRate;
            }
        }        
    }

    // sounds handling
    public void PlayCollectingSound(){
        // A random pitch within ±5% varies repeated plays.
        chargingSound.pitch = Random.Range(0.95f, 1.05f);
        chargingSound.Play();
    }

    public void StopCollectingSound(){chargingSound.Stop();}
}
