/*
 * Maps trigger labels to dialog messages: ExecuteTrigger looks up a label and queues the matching
 * message ids on DialogboxManager, one or two ids per label. The instance is reached through the
 * static Tm accessor. A duplicate instance destroys its own object, and this manager does not call
 * DontDestroyOnLoad.
 */
using UnityEngine;

public class TriggerManager : MonoBehaviour
{
    #region Singleton
    private static TriggerManager _tm;
    public static TriggerManager Tm
    {
        get
        {
            return _tm;
        }
    }

    private void Awake()
    {
        if (_tm != null && _tm != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _tm = this;
        }
    }
    #endregion

    public void ExecuteTrigger(string label)
    {
        // A null label returns at once; any label not listed falls through to the default case and
        // queues nothing.
        if (label == null) return;
        switch (label)
        {

            case "step0":
                DialogboxManager.Dm.AddMessageStack(new string[] { "007" });
                break;
            case "step1":
                DialogboxManager.Dm.AddMessageStack(new string[] { "008" });
                break;
            case "step2":
                DialogboxManager.Dm.AddMessageStack(new string[] { "009" });
                break;
            case "step3":
                DialogboxManager.Dm.AddMessageStack(new string[] { "010" });
                break;
            case "step4":
                // The labels from step4 to step8 queue two messages, which DialogboxManager
                // receives together in a single call.
                DialogboxManager.Dm.AddMessageStack(new string[] { "011", "012" });
                break;
            case "step5":
                DialogboxManager.Dm.AddMessageStack(new string[] { "014", "015" });
                break;
            case "step6":
                DialogboxManager.Dm.AddMessageStack(new string[] { "017", "018" });
                break;
            case "step7":
                DialogboxManager.Dm.AddMessageStack(new string[] { "020", "021" });
                break;
            case "step8":
                DialogboxManager.Dm.AddMessageStack(new string[] { "023", "024" });
                break;
            case "step9":
                DialogboxManager.Dm.AddMessageStack(new string[] { "026" });
                break;
            case "step10":
                DialogboxManager.Dm.AddMessageStack(new string[] { "027" });
                break;
            // The one label outside the step sequence.
            case "alert_left_behind":
                DialogboxManager.Dm.AddMessageStack(new string[] { "404" });
                break;
            default:
                break;
        }
    }
}
