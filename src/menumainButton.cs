/*
 * Menu button handlers: load the first level, go back to the main screen scene, or quit the
 * application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenumainButton : MonoBehaviour
{
    public void StartNewGame()
    {
        SceneManager.LoadScene("level_00");
    }

    public void GameExit()
    {
        SceneManager.LoadScene("main_screen");
    }

    public void GameQuit()
    {
        Application.Quit();
    }
}
