/*
 * Runs the save-name prompt. On Start it focuses the input field. Each frame it shows the Enter
 * hint only while the field has text, and when Enter is pressed with a non-empty name it passes
 * the name to SaveManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;


public class UISaveNameForm : MonoBehaviour
{
    [SerializeField] private InputField saveNameField;
    [SerializeField] private GameObject enterNote;


    void Start() {
        saveNameField.Select();
        saveNameField.ActivateInputField();
    }
    
    
    void Update() {
        // Checking activeSelf means SetActive is called only when the hint has to change.
        if (saveNameField.text.Length > 0 && enterNote.activeSelf == false) {
            enterNote.SetActive(true);
        } else if (saveNameField.text.Length == 0 && enterNote.activeSelf == true) {
            enterNote.SetActive(false);
        }

        // Enter is read from the Input System keyboard each frame; with an empty field it only
        // logs.
        if (Keyboard.current.enterKey.wasPressedThisFrame) {
            if (saveNameField.text != "") {
                SaveManager.Sm.SetSaveName(saveNameField.text);
            } else {
                Debug.Log("Error :: textfield is empty");
            }
        }
    }
}
