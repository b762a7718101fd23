using UnityEngine;

/// <summary>
/// Gameover scene state; GameOverUI reports here once its UI is shown.
/// </summary>
public class GameOverManager : MonoBehaviour
{
    public bool uiStarted;
}
