/*
 * On enable, tells the game-over manager its UI has started and resets the cursor to default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class GameOverUI : MonoBehaviour
{
    [SerializeField]
    private GameOverManager gameOverManager;

    private void OnEnable()
    {
        gameOverManager.uiStarted = true;
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Default);
    }
}
