/*
 * Controls one plugin slot on a team unit card. The slot switches between a filled state, where
 * the label and background show, and an empty state that can show a blinking add button. The add
 * button opens the Config panel.
 */
using UnityEngine;
using TMPro;


public class UITeamUnitCardPlugin : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI activeLabel;
    [SerializeField] private GameObject activeBg;
    [SerializeField] private GameObject addButton;
    /// <summary>
    /// This is serialized and never changed here, so SetupPlugin fills the slot only if the
    /// Inspector leaves it true.
    /// </summary>
    [SerializeField] private bool slotIsEmpty = true;
    public TeamUnitCard card;


    public void AddPlugin() {
       CanvasManager.Can.ChangePanel(CanvasManager.PanelType.Config);
    }   
    

    public void SetupPlugin(string plugLabel) {
        if (slotIsEmpty) {
            activeLabel.text = plugLabel;
            activeLabel.gameObject.SetActive(true);
            activeBg.SetActive(true);
            addButton.SetActive(false);
        } else {
            Debug.Log("plugin allready affected");
        }
    }


    public void ActivateAddButton(bool addNew = false) {
        addButton.SetActive(true);
        // Showing the button also restarts its BlinkAlert.
        addButton.GetComponent<BlinkAlert>().InitBlinkAlert();
    }


    public void ClearPlugin(bool addBtnCheck = true) {
        activeLabel.gameObject.SetActive(false);
        activeBg.SetActive(false);
        // The single & evaluates both sides, so GetAvailableCollectedItem runs even when
        // addBtnCheck is false. The add button shows only when at least one collected item is
        // available and the check is requested.
        if (TeamManager.Tm.GetAvailableCollectedItem() > 0 & addBtnCheck) {
            ActivateAddButton(false);
        } else {
            addButton.SetActive(false);
        }
    }
}
