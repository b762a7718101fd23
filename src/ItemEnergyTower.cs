/*
 * Counts the energy paths whose last segment reports power, lights one lamp per active path and
 * turns the tower on when all lamps are lit. Path segments call UpdateActivePaths with their id.
 * On a change of state it writes the saved global flag named by MainKeyLabel and asks the exit
 * portal to re-check. The camera and icon animation plays only when that flag was off; otherwise
 * SetStateImmediately snaps the visuals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DG.Tweening;

public class ItemEnergyTower : MonoBehaviour
{
    private IEnumerator ActiovationCoroutine;

    [Header("Refs")]
    [SerializeField] private List<GameObject> pathLight = new List<GameObject>();
    [SerializeField] private GameObject topLight;
    [SerializeField] private GameObject rotatingLightOff;
    [SerializeField] private GameObject rotatingLightOn;

    [SerializeField] private CanvasGroup elementPictCanvasGroup;
    [SerializeField] private RectTransform elementPictRectTransform;

    [SerializeField] private CinemachineVirtualCamera vCam;
    [SerializeField] private Transform vCamTarget;

    [Header("Settings")]
    [SerializeField] private ItemPortal exitPortal;

    [Header("ReadOnly")]
    [SerializeField] private int totalActivePaths;
    [SerializeField] private bool towerIsActive;
    /// <summary>
    /// Needs one entry for every pathId that the path segments send.
    /// </summary>
    [SerializeField] private List<bool> pathActive = new List<bool>();

    // The global flag this tower sets.
    protected virtual string MainKeyLabel => "mainKeyActiveEnergy";

    private void OnDisable() {
        if(ActiovationCoroutine != null) { StopCoroutine(ActiovationCoroutine); }
    }

    public void UpdateActivePaths(int pathId, bool b){
        pathActive[pathId] = b;

        totalActivePaths = 0;
        foreach (var p in pathActive)
        {
            if(p){totalActivePaths ++;}
        }

        for (int i = 0; i < pathLight.Count; i++)
        {
            // Lamps fill from index 0: with 3 of 4 paths active, lamps 0 to 2 are on.
            pathLight[i].SetActive(i < totalActivePaths);
        }

        if(!towerIsActive && totalActivePaths == pathLight.Count) {
            rotatingLightOff.SetActive(false);
            rotatingLightOn.SetActive(true);
            towerIsActive = true;
            topLight.SetActive(true);

            // When the saved flag is already on, the camera sequence is skipped and the icon and
            // lights are snapped to their on state instead.
            if(!SaveManager.Sm.GetGlobalDataItem(MainKeyLabel).isActive){
                SaveManager.Sm.GetGlobalDataItem(MainKeyLabel).isActive = true;
                // activation animation
                if(ActiovationCoroutine != null) { StopCoroutine(ActiovationCoroutine); }
                ActiovationCoroutine = ActiveStateAnim();
                StartCoroutine(ActiovationCoroutine);
            }else{
                // if already activate , don't play anim again
                SetStateImmediately(true);
            }
            
            exitPortal.CheckOperationalState();

        }

        // Any drop below the full count switches the tower off at once and clears the saved flag,
        // so the next full set plays the sequence again.
        if (towerIsActive && totalActivePaths != pathLight.Count) {
            SetStateImmediately(false);
            exitPortal.CheckOperationalState();
        }
    }

    private void SetStateImmediately(bool isOn)
    {
        // Zero-duration tweens snap the icon to full alpha and scale, or back to hidden when
        // switching off.
        elementPictCanvasGroup.DOFade(isOn ? 1 : 0, 0f);
        elementPictRectTransform.DOScale(isOn ? 1f : 0.5f, 0f);
        rotatingLightOff.SetActive(!isOn);
        rotatingLightOn.SetActive(isOn);
        towerIsActive = isOn;
        topLight.SetActive(isOn);
        SaveManager.Sm.GetGlobalDataItem(MainKeyLabel).isActive = isOn;
    }

    public IEnumerator ActiveStateAnim()
    {
        // Priority 11 makes Cinemachine favour this virtual camera; the icon appears after 2 s,
        // and priority drops back to 0 at 3.2 s.
        vCam.Priority = 11;
        CameraManager.Cam.SetDofTranformTarget(vCamTarget);
        elementPictCanvasGroup.alpha = 0;
        elementPictRectTransform.DOScale(0.5f, 0);
        yield return new WaitForSeconds(2);
        elementPictCanvasGroup.DOFade(1, 0.8f).SetEase(Ease.OutQuad);
        elementPictRectTransform.DOScale(1f, 0.8f).SetEase(Ease.OutBack);        
        yield return new WaitForSeconds(1.2f);
        CameraManager.Cam.SetDofTranformTarget(null);
        vCam.Priority = 0;
    }
}
