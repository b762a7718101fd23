/*
 * Draws a resource gauge as two grids of slot items, one item per two resource units, for the
 * maximum and the current amount, plus a label with the total. SetRessourcesUIMax and
 * SetRessourcesUICur each add or remove only the difference between the wanted and the existing
 * child count. ChargingAnimation makes the current grid's CanvasGroup blink with DOTween.
 * ActiveLeakAlert shows or hides a separate alert.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIRessourcesAmount : MonoBehaviour
{
    [SerializeField] GameObject eGridMax;
    [SerializeField] GameObject eGridCur;
    [SerializeField] GameObject slotItemMax;
    [SerializeField] GameObject slotItemCur;

    [SerializeField] TextMeshProUGUI totalResource;
    [SerializeField] CanvasGroup leakAlertCanvas;
    [SerializeField] CanvasGroup eGridCurCanvas;

    /// <summary>
    /// Each slot item stands for this many resource units.
    /// </summary>
    private float itemNbFactor = 2f;

    private float totResourceValue;
    private float curResourceValue;

    Tweener percentUpdateTween;
    Tweener chargingTween;


    public void SetRessourcesUIMax(float val) {
        totResourceValue = val;
        totalResource.text = totResourceValue.ToString();

        int curChildCount = eGridMax.transform.childCount;
        // Mathf.RoundToInt rounds .5 to the even integer, so a value of 5 gives 2 items and a
        // value of 7 gives 4.
        int newChildCount = Mathf.RoundToInt(totResourceValue / itemNbFactor);

        if (newChildCount > curChildCount) {
            for (int i = newChildCount - curChildCount; i > 0; i--) {
                GameObject child = Instantiate(slotItemMax) as GameObject;
                child.transform.SetParent(eGridMax.transform, false);
            }
        } else if (newChildCount < curChildCount) {
            // Destroy takes effect only at the end of the frame, so childCount does not drop
            // inside the loop and the indices walk the tail. With 6 children and 4 wanted, i=2
            // removes index 4 and i=1 removes index 5.
            for (int i = curChildCount - newChildCount; i > 0; i--) {
                Destroy(eGridMax.transform.GetChild(eGridMax.transform.childCount - i).gameObject);
            }
        }  
    }


    public void SetRessourcesUICur(float val) {
        curResourceValue = val;
        int curChildCount = eGridCur.transform.childCount;
        int newChildCount = Mathf.RoundToInt(curResourceValue / itemNbFactor);

        if (newChildCount > curChildCount) {
            for (int i = newChildCount - curChildCount; i > 0; i--) {
                GameObject child = Instantiate(slotItemCur) as GameObject;
                // Each new current-amount item is tinted one fixed blue before it is parented.
                child.GetComponent<Image>().color = new Color(.4f, .78f, 1, 1);
                child.transform.SetParent(eGridCur.transform, false);
            }
        } else if (newChildCount < curChildCount) {
            for (int i = curChildCount - newChildCount; i > 0; i--) {
                Destroy(eGridCur.transform.GetChild(eGridCur.transform.childCount - i).gameObject);
            }
        }  
    }

    public void ChargingAnimation(bool play) {
        // The previous tween is killed first, so an endless blink does not keep fighting the new
        // fade.
        chargingTween.Kill();
        
        if (play) {
            // With -1 loops and Yoyo, the alpha swings between its current value and 0 every 0.4 s
            // until killed. The else branch fades back to fully opaque over 0.3 s.
            chargingTween = eGridCurCanvas.DOFade(0.0f, 0.4f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo);
        } else {
            chargingTween = eGridCurCanvas.DOFade(1.0f, 0.3f).SetEase(Ease.OutCubic);
        }
    }

    public void ActiveLeakAlert(bool b) {
        leakAlertCanvas.gameObject.SetActive(b);
    }
}
