/*
 * Fills a preferences screen. Three sliders load their values from RootManager.Rm and write
 * changes back to it. One ResolutionButton is spawned for each distinct screen size wider than
 * 1200 pixels, each is registered in radioSelectorGroup, and the one matching the current screen
 * size is marked selected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PrefsMenu : MonoBehaviour
{
    public Slider mouseSensitivitySlider, padSensitivitySlider, keyboardSensitivitySlider;

    [SerializeField] private GameObject resolutionButtonPrefab;
    [SerializeField] private Transform resolutionsContainer;
    [SerializeField] private RadioSelectorGroup radioSelectorGroup;


    // Start is called before the first frame update
    public void Start()
    {
        //Sensitivity
        mouseSensitivitySlider.value = RootManager.Rm.MouseSensitivity;
        // Each slider value is set before its listener is added, so loading the stored value does
        // not write it straight back.
        mouseSensitivitySlider.onValueChanged.AddListener(delegate { ValueChangeCheck(); });
        padSensitivitySlider.value = RootManager.Rm.PadSensitivity;
        padSensitivitySlider.onValueChanged.AddListener(v => RootManager.Rm.PadSensitivity = v);
        keyboardSensitivitySlider.value = RootManager.Rm.KeyboardSensitivity;
        keyboardSensitivitySlider.onValueChanged.AddListener(v => RootManager.Rm.KeyboardSensitivity = v);

        
        //CREATES RESOLUTION (FOR KEYBOARD CONTROLLERS MOSTLY)
        Resolution[] resolutions = Screen.resolutions;
        int xPos = 0;
        int yPos = 0;
        int idPos = 0;
        // A default Resolution has width and height 0, so the first entry that passes the width
        // check always differs from it. Each entry is compared only with the one listed just
        // before it.
        Resolution lastListed = new Resolution();
        foreach (var resolution in resolutions)
        {
            // NOT THE BEST WAY TO DO THIS...
            // A size listed again at another refresh rate gets no second button.
            if(resolution.width > 1200 && (resolution.width != lastListed.width || resolution.height != lastListed.height)){
                lastListed = resolution;

                // Buttons go three to a row, 120 apart: ids 0, 1 and 2 get x 0, 120 and 240, and
                // id 3 starts again at x 0.
                if(idPos%3==0){
                    xPos = 0;
                }else{
                    xPos += 120;
                }
                //SPAWN AND SETUP BUTTON
                GameObject newResolutionButton = Instantiate(resolutionButtonPrefab, resolutionsContainer);
                newResolutionButton.transform.localPosition = new Vector3(xPos, yPos, 0);
                ResolutionButton resBtn = newResolutionButton.GetComponent<ResolutionButton>();
                // idPos counts created buttons, not array entries, so ids run from 0 with no gaps,
                // in the same order as resolutionButtons.
                resBtn.thisId = idPos;
                resBtn.radioSelectorGroup = radioSelectorGroup;
                resBtn.SetUp(resolution);
                radioSelectorGroup.resolutionButtons.Add(resBtn);
                //GET CURRENT
                if(resolution.width == Screen.currentResolution.width){
                    if(resolution.height == Screen.currentResolution.height){
                        resBtn.SetSelected(true);
                    }
                }

                // After the button at x 240 the row moves down 50, so id 3 sits at y -50.
                if(xPos == 240){
                    yPos -= 50;
                }
                
                idPos += 1;
            }
        }
    }

    public void ValueChangeCheck()
    {
        RootManager.Rm.MouseSensitivity = mouseSensitivitySlider.value;
    }
}
