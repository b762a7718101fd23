/*
 * Holds the level to start with and the player's input sensitivities, with one instance kept
 * across scene loads. Start loads the sensitivities from PlayerPrefs (1.0 when missing) and then
 * opens the landing scene. NewGame or LoadSave set startLevel before "GameMaster" loads, because
 * MasterManager.Start reads startLevel there. The other public methods switch to the landing,
 * game-over or game-ended scenes, or quit the application.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RootManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake and read through Rm.
    /// </summary>
    private static RootManager _rm;
    public string startLevel;
    public bool debugStartMode;
    public bool debugNonAggressiveMode;
    [SerializeField] private string openingLevel = "level_00A";

    [Header("Player Prefs")]
    private float mouseSensitivity;
    private float keyboardSensitivity;
    private float padSensitivity;

    public static RootManager Rm
    {
        get
        {
            return _rm;
        }
    }

    private void Awake()
    {
        if (_rm != null && _rm != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _rm = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public float MouseSensitivity
    {
        get
        {
            return mouseSensitivity;
        }

        set
        {
            mouseSensitivity = value;
            // Each assignment writes to PlayerPrefs, so Start also writes back the values it just
            // read.
            PlayerPrefs.SetFloat("MouseSensitivity", value);
        }
    }

    public float KeyboardSensitivity
    {
        get
        {
            return keyboardSensitivity;
        }

        set
        {
            keyboardSensitivity = value;
            // KeyboardSensitivity is stored under "CamSensitivity", the same key Start reads it
            // from.
            PlayerPrefs.SetFloat("CamSensitivity", value);
        }
    }

    public float PadSensitivity
    {
        get
        {
            return padSensitivity;
        }

        set
        {
            padSensitivity = value;
            PlayerPrefs.SetFloat("PadSensitivity", value);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        MouseSensitivity = PlayerPrefs.GetFloat("MouseSensitivity", 1.0f);
        PadSensitivity = PlayerPrefs.GetFloat("PadSensitivity", 1.0f);
        KeyboardSensitivity = PlayerPrefs.GetFloat("CamSensitivity", 1.0f);


        DisplayLandingScreen();
    }

    /// <summary>
    /// On macOS wider than 2560, walks Screen.resolutions from last to first and switches to the
    /// first entry no wider than 2560, in fullscreen.
    /// </summary>
    private void ResetOsxResolution(){
        int maxSize = 2560;
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor){
            if(Screen.currentResolution.width > maxSize)
            {
                foreach (Resolution item in Screen.resolutions.Reverse())
                {
                    Debug.Log(item.width);
                    if(item.width <= maxSize)
                    {
                        Debug.Log("set to : " + item.width.ToString());
                        Screen.SetResolution(item.width, item.height, true);
                        return;
                    }
                }
            }
        }
    }

    public void DisplayLandingScreen()
    {
        // Single-mode load, so scenes not marked DontDestroyOnLoad are unloaded.
        SceneManager.LoadScene("landing");
    }

    public void NewGame()
    {
        SaveManager.Sm.CreateSave();

        // A new save starts from openingLevel instead of a saved level.
        startLevel = openingLevel;
    }

    public void LaunchGame()
    {
        SceneManager.LoadScene("GameMaster");
    }

    public void ExitGame()
    {
        Debug.Log("root : exit game");
        SceneManager.LoadScene("landing");
    }

    public void ContinueGame()
    {
        LoadSave();
    }

    public void LoadSave()
    {
        Debug.Log("root : loadSave");

        // Resumes at the level the save last marked active, then loads GameMaster, which starts
        // that level.
        startLevel = SaveManager.Sm.GetLastActiveLevelName();
        Debug.Log("root : loadSave : startLevel : " + startLevel);
        LaunchGame();
    }

    public void GameOver()
    {
        SceneManager.LoadScene("gameover");
    }

    public void GameEnded()
    {
        SceneManager.LoadScene("gameended");
    }

    public void QuitApp()
    {
        Debug.Log("root : quit app");
        Application.Quit();
    }
}
