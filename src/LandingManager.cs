using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Landing scene singleton: holds the save name form that SaveManager.CreateSave shows.
/// </summary>
public class LandingManager : MonoBehaviour
{
    private static LandingManager _lm;
    public CanvasGroup saveNameForm;
    [SerializeField] private InputField saveNameField;
    public bool uiStarted;

    public static LandingManager Lm
    {
        get
        {
            return _lm;
        }
    }

    // Not kept across scenes: each landing load brings its own instance.
    private void Awake()
    {
        if (_lm != null && _lm != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _lm = this;
        }
    }

    /// <summary>
    /// Empties the name field and puts the caret in it, so a new name can be typed at once.
    /// </summary>
    public void InitNewGameField()
    {
        saveNameField.text = "";
        saveNameField.Select();
        saveNameField.ActivateInputField();
    }
}
