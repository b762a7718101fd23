/*
 * Loads levels additively behind a full-screen fader, with one instance reachable through Mm.
 * Start loads RootManager's startLevel and then fades in. A level change fades out, runs
 * GameManager cleanup and SaveManager.SaveGame, unloads the active scene, loads the new one and
 * makes it active, then fades back in. isFading blocks new requests for the whole switch. Scene
 * names starting with "level" also trigger GameManager.Init and the loading of the level's saved
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class MasterManager : MonoBehaviour
{
    private static MasterManager _mm;
    [SerializeField] private CanvasGroup faderCanvasGroup;
    /// <summary>
    /// A fade takes this many seconds whatever the alpha it starts from.
    /// </summary>
    [SerializeField] private float fadeDuration = 2f;
    private bool isFading;
    [SerializeField] private string startLevel;
    /// <summary>
    /// Holds the name of the level loaded last. BeforeSceneUnload passes it to SaveGame as the
    /// level being left.
    /// </summary>
    private string currentLevel;

    public static MasterManager Mm
    {
        get
        {
            return _mm;
        }
    }

    private void Awake()
    {
        if (_mm != null && _mm != this)
        {
            Destroy(this.gameObject);
        }else
        {
            _mm = this;
        }

        // Initializes the DOTween class.
        DOTween.Init();
    }

    /// <summary>
    /// As a coroutine, Start waits for the first level to load before fading the screen to alpha 0.
    /// </summary>
    IEnumerator Start()
    {
        startLevel = RootManager.Rm.startLevel;
        yield return StartCoroutine(LoadSceneAndSetActive(startLevel));
        StartCoroutine(Fade(0f));
    }

    public void FadeAndLoadScene (string sceneName)
    {
        // Calls are ignored while a fade or a scene switch is in progress.
        if (!isFading)
        {
            StartCoroutine(FadeAndSwitchScenes(sceneName));
        }
    }

    IEnumerator FadeAndSwitchScenes (string sceneName)
    {
        yield return StartCoroutine(Fade(1f));
        // Fade cleared the flag; the switch keeps it until the fade back in ends.
        isFading = true;
        
        // This runs before LoadSceneAndSetActive changes currentLevel, so the save still records
        // the level being left.
        BeforeSceneUnload(sceneName);

        // This unloads whichever scene is active. That is the level made active on load, so the
        // scene this object lives in stays loaded.
        yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex); // unload current level

        yield return StartCoroutine(LoadSceneAndSetActive(sceneName));

        yield return StartCoroutine(Fade(0f));
    }

    IEnumerator LoadSceneAndSetActive(string sceneName)
    {
        currentLevel = sceneName;

        yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);


        // Takes the newly loaded scene to be the last one in the scene list.
        Scene newScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
        SceneManager.SetActiveScene(newScene);

        // from here we are beginning to load a new level

        if (sceneName.Length > 5 && sceneName.Substring(0, 5) == "level"){
            GameManager.Gm.Init();
            StartCoroutine(SaveManager.Sm.LoadLevelDatas(sceneName));
        }
    }

    IEnumerator Fade (float finalAlpha)
    {
        isFading = true;
        faderCanvasGroup.blocksRaycasts = true;
        // The speed covers the whole gap in fadeDuration. Going from alpha 1 to 0 over 2 seconds
        // moves 0.5 per second. blocksRaycasts stops UI input while a fade runs.
        float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;

        // MoveTowards lands exactly on finalAlpha, so the loop ends. When the alpha already
        // matches, the loop is skipped.
        while (!Mathf.Approximately (faderCanvasGroup.alpha, finalAlpha))
        {
            faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha,
                fadeSpeed * Time.deltaTime);
            yield return null;
        }
        isFading = false;
        faderCanvasGroup.blocksRaycasts = false;
    }

    private void BeforeSceneUnload(string nextLevel){
        // here are all the process before unload the current level
        GameManager.Gm.ClearBeforeLeaveLevel();

        SaveManager.Sm.SaveGame(currentLevel, nextLevel);
    }

    public void GotoLevel(string levelName)
    {
        Debug.Log("GotoLevel : " + levelName);
        FadeAndLoadScene(levelName);
    }

    public void GameOver()
    {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.GameOver();
    }

    public void GameEnded()
    {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.GameEnded();
    }

    public void GameRestart()
    {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.LoadSave();
    }


    public void GameExit()
    {
        AudioManager.Am.StopAllLoops();
        RootManager.Rm.ExitGame();
    }

    public void GameQuit(){
        RootManager.Rm.QuitApp();
    }
}
