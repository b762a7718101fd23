/*
 * Tracks four tile paths, marks a path complete when all its items sit at one height, lights one
 * lamp per complete path and turns the tower on when every lamp is lit. CheckPath is the entry
 * point: it finds the list holding the reported item, compares the heights along it and passes the
 * result to UpdateActivePaths. On a change of tower state, UpdateActivePaths writes the saved
 * "mainKeyActiveEmpathy" flag and asks the exit portal to re-check itself. Start must run first,
 * since it builds pathsList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using DG.Tweening;

public class ItemEmpathyTower : MonoBehaviour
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
    /// Needs one entry per path, in pathsList order, so that UpdateActivePaths can write
    /// pathActive[id].
    /// </summary>
    [SerializeField] private List<bool> pathActive = new List<bool>();

    [SerializeField] private List<ItemEmpathyPath> path0;
    [SerializeField] private List<ItemEmpathyPath> path1;
    [SerializeField] private List<ItemEmpathyPath> path2;
    [SerializeField] private List<ItemEmpathyPath> path3;
    [SerializeField] private List<List<ItemEmpathyPath>> pathsList;

    private void Start()
    {
        // The order added here fixes each path's index for GetPathId and pathActive.
        pathsList = new List<List<ItemEmpathyPath>>();
        pathsList.Add(path0);
        pathsList.Add(path1);
        pathsList.Add(path2);
        pathsList.Add(path3);
    }

    private void OnDisable() {
        if(ActiovationCoroutine != null) { StopCoroutine(ActiovationCoroutine); }
    }

    /// <summary>
    /// Linear search that returns the first list containing the item, or null if none does.
    /// </summary>
    private List<ItemEmpathyPath> GetPath(ItemEmpathyPath pathItem){

        Debug.Log("GetPath pathItem.name ::: " + pathItem.name + " // " + pathsList.Count);
        
        foreach (var path in pathsList){
            Debug.Log("path : " + path);
            if (path.Contains(pathItem)){ return path; }
        }
        return null;
    }

    private int GetPathId(List<ItemEmpathyPath> path){
                
        for (int i = 0; i < pathsList.Count; i++){
            // Compares list references, not contents, so only lists taken from pathsList match.
            if(pathsList[i] == path){ return i; }
        }
        return -1;
    }

    public void CheckPath(ItemEmpathyPath pathItem){
        var path = GetPath(pathItem); 
        if(path != null){
            var tempYPos = path[0].thisItem.tile.tileDatas.Y;
            // From the second item on, each Y is compared with the one before it, so the path
            // counts only if all heights match. For Ys 2, 2, 3 the check fails at the third item
            // and the path is reported inactive.
            for (int i = 1; i < path.Count; i++){
                var itm = path[i];

                Debug.Log("CheckPath loop ::" + itm.name + " // " + itm.thisItem.tile.tileDatas.Y + "::::" + tempYPos);
                
                
                if(!Mathf.Approximately(itm.thisItem.tile.tileDatas.Y, tempYPos)){
                    UpdateActivePaths(path, false);
                    return;
                }
                tempYPos = itm.thisItem.tile.tileDatas.Y;
            }

            UpdateActivePaths(path, true);
        } else {
            Debug.LogError("CheckPath() Error : path is null !");
        }
    }

    public void UpdateActivePaths(List<ItemEmpathyPath> path, bool b){
        Debug.Log("UpdateActivePaths :: " + b);
        var id =GetPathId(path);
        if(id >= 0){pathActive[id] = b;}
        // Every item on the path is used or released with no delay, whether or not its flag
        // changed.
        for (int i = 0; i < path.Count; i++){
            path[i].thisItem.UseItem(b, 0);
        }

        totalActivePaths = 0;
        for (int i = 0; i < pathActive.Count; i++){
            if(pathActive[i]){totalActivePaths ++;}
        }

        for (int i = 0; i < pathLight.Count; i++){
            // Lamps fill from index 0: with 2 of 4 paths active, lamps 0 and 1 are on.
            pathLight[i].SetActive(i < totalActivePaths);
        }

        // The active count must equal the lamp count, so the number of lamps sets how many paths
        // must be complete.
        if(!towerIsActive && totalActivePaths == pathLight.Count) {
            rotatingLightOff.SetActive(false);
            rotatingLightOn.SetActive(true);
            towerIsActive = true;
            topLight.SetActive(true);
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEmpathy").isActive = true;
            exitPortal.CheckOperationalState();
            // activation animation
            if(ActiovationCoroutine != null) { StopCoroutine(ActiovationCoroutine); }
            // Stopping any running sequence first keeps one camera sequence going at a time.
            ActiovationCoroutine = ActiveStateAnim();
            StartCoroutine(ActiovationCoroutine);
            return;
        }

        if (towerIsActive && totalActivePaths != pathLight.Count) {
            rotatingLightOff.SetActive(true);
            rotatingLightOn.SetActive(false);
            towerIsActive = false;
            topLight.SetActive(false);
            SaveManager.Sm.GetGlobalDataItem("mainKeyActiveEmpathy").isActive = false;
            exitPortal.CheckOperationalState();
        }
    }

    public IEnumerator ActiveStateAnim()
    {
        // Priority 11 makes Cinemachine favour this virtual camera over lower-priority ones;
        // setting 0 at the end hands control back.
        vCam.Priority = 11;
        CameraManager.Cam.SetDofTranformTarget(vCamTarget);
        elementPictCanvasGroup.alpha = 0;
        elementPictRectTransform.DOScale(0.5f, 0);
        // The icon starts hidden at half scale. After 2 s it fades and grows in over 0.8 s, and
        // the 1.2 s wait holds the shot 0.4 s past the tween, 3.2 s in all.
        yield return new WaitForSeconds(2);
        elementPictCanvasGroup.DOFade(1, 0.8f).SetEase(Ease.OutQuad);
        elementPictRectTransform.DOScale(1f, 0.8f).SetEase(Ease.OutBack);        
        yield return new WaitForSeconds(1.2f);
        CameraManager.Cam.SetDofTranformTarget(null);
        vCam.Priority = 0;
    }
}
