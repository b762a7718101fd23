/*
 * On enable, marks the landing UI as started, confines the cursor and restores the default
 * pointer.
 */
using UnityEngine;

public class LandingUI : MonoBehaviour
{
    void OnEnable()
    {
        LandingManager.Lm.uiStarted = true;
        Cursor.lockState = CursorLockMode.Confined;
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Default);
    }
}
