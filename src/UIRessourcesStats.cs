/*
 * Fills a stats panel that shows maximum energy, current energy and cells as grids of slot items,
 * one item per two units, with text labels for maximum energy and for cells. Each setter works out
 * the wanted item count and adds or removes only the difference from the grid's existing children.
 * Cells reuse the maximum-slot prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRessourcesStats : MonoBehaviour
{
    [SerializeField] private Text eText;
    [SerializeField] private GameObject eGridMax;
    [SerializeField] private GameObject eGridCur;

    [SerializeField] private Text cText;
    [SerializeField] private GameObject cGridCur;

    [SerializeField] private GameObject slotItemMax;
    [SerializeField] private GameObject slotItemCur;


    public void SetRessourcesUIMax(float val) {
        int curChildCount = eGridMax.transform.childCount;
        // This is float division and RoundToInt rounds .5 to even, so 3 gives 2 items and 5 gives
        // 2 items.
        int newChildCount = Mathf.RoundToInt(val/2);

        if (newChildCount > curChildCount) {
            for (int i = newChildCount - curChildCount; i > 0; i--) {
                GameObject child = Instantiate(slotItemMax) as GameObject;
                child.transform.SetParent(eGridMax.transform, false);
            }
        } else if (newChildCount < curChildCount) {
            // Destroy is deferred to the end of the frame, so childCount stays fixed here and
            // childCount - i removes exactly the last surplus children.
            for (int i = curChildCount - newChildCount; i > 0; i--) {
                Destroy(eGridMax.transform.GetChild(eGridMax.transform.childCount - i).gameObject);
            }
        }
        
        // The label shows the raw value, not the item count.
        eText.text = val.ToString();   
    }


    public void SetRessourcesUICur(float val) {
        int curChildCount = eGridCur.transform.childCount;
        int newChildCount = Mathf.RoundToInt(val/2);

        if (newChildCount > curChildCount) {
            for (int i = newChildCount - curChildCount; i > 0; i--) {
                GameObject child = Instantiate(slotItemCur) as GameObject;
                child.transform.SetParent(eGridCur.transform, false);
            }
        } else if (newChildCount < curChildCount) {
            for (int i = curChildCount - newChildCount; i > 0; i--) {
                Destroy(eGridCur.transform.GetChild(eGridCur.transform.childCount - i).gameObject);
            }
        }  
    }


    public void SetCellsUICur(int val) {
        int curChildCount = cGridCur.transform.childCount;
        // Dividing by 2f keeps the half before rounding: 3 / 2f is 1.5 and gives 2 items, where
        // integer 3 / 2 would give 1.
        int newChildCount = Mathf.RoundToInt(val / 2f);

        if (newChildCount > curChildCount) {
            for (int i = newChildCount - curChildCount; i > 0; i--) {
                GameObject child = Instantiate(slotItemMax) as GameObject;
                child.transform.SetParent(cGridCur.transform, false);
            }
        } else if (newChildCount < curChildCount) {
            for (int i = curChildCount - newChildCount; i > 0; i--) {
                Destroy(cGridCur.transform.GetChild(cGridCur.transform.childCount - i).gameObject);
            }
        }
        
        // The label shows the raw cell count.
        cText.text = val.ToString();   
    }
}
