/*
 * On Start, writes the app version, current screen resolution, screen DPI and platform into one
 * label, separated by " - ".
 */
using UnityEngine;

public class UIVersionNb : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.Text versionText;

    void Start()
    {
        versionText.text = Application.version+ " - " + Screen.currentResolution.ToString() + " - " + Screen.dpi.ToString() + " - " + Application.platform.ToString();
    }
}
