/*
 * Stores the game's text messages under three-digit string ids, queues requested ones, and routes
 * each one either to a modal message box that pauses play or to a non-blocking prompt card plus a
 * scrolling log. AddMessageStack fills messageStack and calls DisplayNextMessage, which looks at
 * the head of the queue. A freezer message stays at the head while the box shows it, and
 * ClickPrompt later passes it to LogMessage. Any other message goes straight to LogMessage, which
 * pops it and calls DisplayNextMessage again, so the queue drains until it hits a freezer message
 * or runs empty. The same canvas group also drives a timed title overlay, and a separate sequence
 * slides the log panel in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Cinemachine;

public class DialogboxManager : MonoBehaviour
{
    #region Singleton
        /// <summary>
        /// Holds the first instance that runs Awake. Other classes reach it through Dm.
        /// </summary>
        private static DialogboxManager _dm;

        public static DialogboxManager Dm
        {
            get { return _dm; }
        }

        /// <summary>
        /// The first instance claims the static slot, and any later instance destroys its own
        /// GameObject. The message table is filled on both paths.
        /// </summary>
        private void Awake()
        {
            if (_dm != null && _dm != this)
            {
                Destroy (gameObject);
            }
            else
            {
                _dm = this;
            }

             // This runs in Awake, so SaveManager.Sm and its saveGameData must already be set,
             // because several messages embed saveName. The textColor fields are field
             // initializers, so they are already set when the strings are built here.
             InitMessageList();
        }
    #endregion

    #region Init

    void Start()
    {
        // Records the log panel's resting x so DisplayLogs can start the slide 100 units to the
        // right and come back to this value.
        logsXposition = logsRectTransform.localPosition.x;
    }

    /// <summary>
    /// Each entry pairs a text with two flags that are later read as isFreezer and isUnique.
    /// Dictionary.Add throws on a repeated key, so every id here must be distinct. Unity rich-text
    /// color tags are built from the hex strings at the end of the class.
    /// </summary>
    void InitMessageList()
    {
        messageList.Add("000", new DialogMessage("Error...",false, false)); 
        messageList.Add("001", new DialogMessage("... connection", true, false));
        messageList.Add("002", new DialogMessage("loading data ...[\n...........................\n..........................]\ninstantiating "+ SaveManager.Sm.saveGameData.saveName +" vessel - node", true, false));
        messageList.Add("003", new DialogMessage("memory...none\nawareness...none\ncognition...ok\nshell...ok", true, false));
        messageList.Add("005", new DialogMessage("objective..: explore _ survive _ exit.\nprocess..: upgrading _ binding.", true, false));
        messageList.Add("006", new DialogMessage("controls..:\n[left mouse button] - interact.\n[right mouse button] or [arrow keys] - orient the camera.", true, false));
        messageList.Add("007", new DialogMessage("warning !\n<color="+textColor_6+">_ energy</color> limitation... \n\nsub-objective..: gather resources.\n\nwarning !\ndo not reach 0 value\n\ndata..: instructions execution consume different amount of <color="+textColor_6+">_ energy</color>", true, false));
        messageList.Add("008", new DialogMessage("_ transmission...\n.\n.\n... ..\n... ... .\n... oraeaokeawudalandineawvenssely.\n... nerepdewoehylu.\n... moecdasdnufni.\n... .\n_ end of transmission /", true, false));
        messageList.Add("009", new DialogMessage("_ transmission...\n.\n.\n... "+ SaveManager.Sm.saveGameData.saveName +"\n... do you read ?\n... .\n... ..\n... ... .\n... find your way.\n... don't stay alone.\n... other vessels are out here... use/control them.\n... binding fills the void... it's the key.\n... ..\n... .\n_ end of transmission /", true, false));
        messageList.Add("010", new DialogMessage(".\n.\n... you're here! good.\n... .\n... ..\n... we need you. \n... ... \n... but first you have to move forward.\n... be careful, sentry are conscienceless, \n... keep your distance and do not approach them alone.\n... .\n... ..\n... and\n... ... .\n... nevermind... \n... .\n_ end of transmission /", true, false));
        messageList.Add("011", new DialogMessage(".\n.\n... that's it!\n... .\n... the core. \n... ..\n... this is where we must be released from our vessel \n... \n... waiting to become a whole again.\n... \n..", true, false));
        messageList.Add("012", new DialogMessage(".\n..\n... the primary elements must be reunited \n... ...\n... you have to choose your own path, but this is where it will end! \n... .\n_ end of transmission /", true, false));
        messageList.Add("014", new DialogMessage(".\n..\n... the chamber of energy. \n..\n.", true, false));
        messageList.Add("015", new DialogMessage(".\n..\n... matter is cause and effect, connected sources \n... ...\n... you need to reactivate the <color="+textColor_4+">energy core</color> to bring us motion and consistency \n...\n..\n_ end of transmission /", true, false));
        messageList.Add("017", new DialogMessage(".\n..\n... the chamber of entropy. \n..\n.", true, false));
        messageList.Add("018", new DialogMessage(".\n..\n... Chaos and time extend endlessly \n... ...\n... you need to reactivate the <color="+textColor_4+">entropy core</color> to bring us mutation and evolution \n...\n..\n_ end of transmission /", true, false));
        messageList.Add("020", new DialogMessage(".\n..\n... the chamber of memory. \n..\n.", true, false));
        messageList.Add("021", new DialogMessage(".\n..\n... reproduced patterns bring understanding and transmission \n... ...\n... you need to reactivate the <color="+textColor_4+">memory core</color> to bring us past and future \n...\n..\n_ end of transmission /", true, false));
        messageList.Add("023", new DialogMessage(".\n..\n... the chamber of empathy. \n..\n.", true, false));
        messageList.Add("024", new DialogMessage(".\n..\n... cohesion is the acceptance of alterity \n... ...\n... you need to reactivate the <color="+textColor_4+">empathy core</color> to bring us connection and awareness \n...\n..\n_ end of transmission /", true, false));
        messageList.Add("026", new DialogMessage(".\n.\n... .\n_ end of transmission /", true, false));
        messageList.Add("027", new DialogMessage(".\n.\n... .\n_ end of transmission /", true, false));
        messageList.Add("100", new DialogMessage("_ companion plugin picked up.", true, false));
        messageList.Add("101", new DialogMessage("_ node upgrade..: +1 companion slot.", true, false));
        messageList.Add("102", new DialogMessage("_ node upgrade..: ability to control companions.\nturns <color="+textColor_4+">non-aggressive vessels</color> into companion.", true, false));
        messageList.Add("103", new DialogMessage("_ node upgrade..: ability to lift <color="+textColor_0+">blue tiles</color> up and down.", true, false));
        messageList.Add("104", new DialogMessage("_ resources point.\ndata..: automatically recharges energy stack while standing still...", true, true));
        messageList.Add("105", new DialogMessage("_ key picked up... trigger activated. \ndata..: door opened ", true, false));
        messageList.Add("106", new DialogMessage("controls..: use the <color="+textColor_5+">cursor menu</color> to use abilities on a tile.\n\nto use an ability <color="+textColor_5+">hold [left mouse button]</color>, drag over the desired action and then release", true, true));
        messageList.Add("107", new DialogMessage("_ new companion linked...", true, false));
        messageList.Add("108", new DialogMessage("_ node upgrade picked up.", true, false));
        messageList.Add("109", new DialogMessage("_ node upgrade..: add 1 point to the structure of node.", true, false));
        messageList.Add("110", new DialogMessage("_ node upgrade..: add 4 points to the maximum of energy .", true, false));
        messageList.Add("112", new DialogMessage("controls..: click on the companion tile or hit [tab] to select it\n\ndata..: companion vessels have to keep a chain of sight to node, otherwise the connection will be lost", true, true));
        messageList.Add("113", new DialogMessage("data..: no vessel in range\nor not enough slots available\nto link a new companion.", true, true));
        messageList.Add("114", new DialogMessage("data..: to plug a ability on a companion, open the <color="+textColor_5+">vessels.config</color> menu\n\nselect one of the two slots under the companion name", true, true));
        messageList.Add("115", new DialogMessage("data..: upgrade companion by plugin abilities you collect.\nif available, in the <color="+textColor_5+">vessels.config panel</color>\nselect one of the two slots under the companion name", true, true));
        messageList.Add("116", new DialogMessage("_ one core element has been activated!\nunlock all four of them to free yourself and your companions", true, false));
        messageList.Add("117", new DialogMessage("_ cell picked up...\ndata..: to be kept until it is usable", true, false));
        messageList.Add("200", new DialogMessage("data..: 'attack' configuration for a companion\nvessel can fire", true, false));
        messageList.Add("201", new DialogMessage("data..: 'scout' configuration for a companion\nvessel can go further and higher", true, false));
        messageList.Add("202", new DialogMessage("data..: 'repair' configuration for a companion\nvessel can restore structure point on itself and other vessels", true, false));
        messageList.Add("203", new DialogMessage("_ node upgrade..: +1 structure point", true, false));
        messageList.Add("204", new DialogMessage("data..: 'protect' configuration for a companion\nvessel has a better shield, so the surrounding ones", true, false));
        messageList.Add("205", new DialogMessage("data..: 'gather' configuration for a companion\nvessel gather resources faster", true, false));
        messageList.Add("206", new DialogMessage("data..: 'swap tile' configuration for a companion\nvessel can swap blue and white tiles", true, false));
        messageList.Add("207", new DialogMessage("data..: 'hack' configuration for a companion\nvessel can disable sentry for a while", true, false));
        messageList.Add("208", new DialogMessage("data..: 'level tiles' configuration for a companion\nvessel can level the surrounding tiles of a selected tile", true, false));
        messageList.Add("209", new DialogMessage("data..: 'decoy' configuration for a companion\nvessel can drop a decoy that will attract enemy units for a limited time", true, false));
        messageList.Add("300", new DialogMessage("_ collecting energy", false, false));
        messageList.Add("301", new DialogMessage("_ collecting material", false, false));
        messageList.Add("302", new DialogMessage("_ <color="+textColor_3+">vessel damaged</color>", false, false));
        messageList.Add("303", new DialogMessage("_ <color="+textColor_0+">vessel converted into companion</color>", false, false));
        messageList.Add("304", new DialogMessage("_ <color="+textColor_2+">energy resources exhausted</color>", false, false));
        messageList.Add("305", new DialogMessage("_ <color="+textColor_2+">material resources exhausted</color>", false, false));
        messageList.Add("306", new DialogMessage("_ <color="+textColor_3+">you lost a companion</color>", false, false));
        messageList.Add("307", new DialogMessage("_ <color="+textColor_1+">energy full</color>", false, false));
        messageList.Add("308", new DialogMessage("_ <color="+textColor_1+">material full</color>", false, false));
        messageList.Add("309", new DialogMessage("_ warning !\n<color="+textColor_3+">not enough resources to perform this action</color>", true, false));
        messageList.Add("310", new DialogMessage("_ <color="+textColor_2+">control interrupted</color>\ncompanion setting back to free vessel", false, false));
        messageList.Add("400", new DialogMessage("_ <color="+textColor_1+">node have exit the area</color>", false, false));
        messageList.Add("401", new DialogMessage("_ <color="+textColor_1+">a companion has exit the area</color>", false, false));
        messageList.Add("402", new DialogMessage("_ <color="+textColor_3+">area left leaving companion behind</color>", true, false));
        messageList.Add("403", new DialogMessage("_ <color="+textColor_3+">area left leaving companions behind</color>", true, false));
        messageList.Add("404", new DialogMessage("_ warning !\nall companions must leave the area before <color="+textColor_1+">node</color>.\notherwise they must be <color="+textColor_3+">left behind</color>.\nfor the time being...", true, false));
        messageList.Add("405", new DialogMessage("you released a companion from his vessel\nhe is now waiting in stasis for his final embodiment...\n \nall his abilities are unplugged and available for reuse", true, true));
        messageList.Add("406", new DialogMessage("a companion has been released from his vessel\nhe is now waiting in stasis...", false, false));
        messageList.Add("407", new DialogMessage("no echo waiting for a vessel", false, false));
        messageList.Add("408", new DialogMessage("_ <color="+textColor_0+">echo transferred to a new vessel.</color>", false, false));
        messageList.Add("409", new DialogMessage("_ <color="+textColor_2+">no cell available for echo transfert</color>", false, false));
        messageList.Add("410", new DialogMessage("_ <color="+textColor_2+">node cannot leave the area before all companions</color>", true, false));
        messageList.Add("411", new DialogMessage("_ <color="+textColor_2+">all companions must be released before</color> <color="+textColor_1+">node</color> <color="+textColor_2+">can reach the final stage of his journey.</color>", true, false));
    }
    #endregion

    /// <summary>
    /// Lookup table keyed by message id. The indexer used in AddMessageStack throws
    /// KeyNotFoundException for an id that is not added here.
    /// </summary>
    private Dictionary <string, DialogMessage> messageList = new Dictionary<string, DialogMessage>();
    /// <summary>
    /// FIFO queue whose head is always index 0. A freezer message stays at the head until the
    /// player dismisses it.
    /// </summary>
    public List<DialogMessage> messageStack = new List<DialogMessage>();
    /// <summary>
    /// Ids of unique messages that have already been queued once. Nothing in this class removes
    /// entries, so each unique message is shown at most once while this instance lives.
    /// </summary>
    public List<string> uniqueMessages = new List<string>();
    /// <summary>
    /// Log history kept oldest first and capped at maxLogs.
    /// </summary>
    public List<string> currentLogs = new List<string>();

    /// <summary>
    /// Serialized, so the value set in the inspector overrides 100.
    /// </summary>
    [SerializeField] private int maxLogs = 100;

    /// <summary>
    /// For each id: if it is in uniqueMessages it is skipped; otherwise it is queued, and recorded
    /// first if its message is unique. With ids {"104","104"}, the second copy is dropped because
    /// the first was just recorded. With a non-unique id repeated, both copies are queued.
    /// DisplayNextMessage runs even when nothing new was queued. If the box already shows the head,
    /// that head is re-initialised.
    /// </summary>
    public void AddMessageStack(string [] idMessages)
    {
        foreach (string s in idMessages)
        {
            if(!uniqueMessages.Contains(s))
            {
                if (messageList[s].isUnique)
                {
                    uniqueMessages.Add(s);
                }
                messageStack.Add(messageList[s]);
            }
        }
        DisplayNextMessage();
    }

    void DisplayNextMessage()
    {
        // Cancels a pending close-hint timer from a previous box and clears the hint, so the hint
        // only appears 6 s after the current freezer message starts.
        if(waitCloseAlertText != null)
        {
            StopCoroutine(waitCloseAlertText);
        }
        closeAlertText.GetComponent<Text>().text = "";
        if (messageStack.Count > 0)
        {
            // Freezer messages are not removed here. They stay at index 0 so that ClickPrompt →
            // LogMessage can log and pop them once the player dismisses them.
            if(messageStack[0].isFreezer)
            {
                DisplayMessageBox (messageStack [0].message);
            }
            else
            {
                // When the log panel is already open, no prompt card is made, because the message
                // appears in the log text that LogMessage rebuilds.
                if(CanvasManager.Can.currentPanelType != CanvasManager.PanelType.Log)
                {
                    DisplayPrompt(messageStack[0].message);
                }
                // LogMessage pops this message and calls back into DisplayNextMessage, so
                // consecutive non-freezer messages are all handled in one call.
                LogMessage();
            }
        }
        else
        {
            // An empty queue is the only path that closes the box after a freezer message has been
            // dismissed.
            if(messageBoxIsOn)
            {
                CloseMessageBox();
            }
            
        }
    }

    #region MessageBox
    [SerializeField] private GameObject messageveil;
    [SerializeField] private CanvasGroup messageCanvasGp;
    [SerializeField] private GameObject messagebox;
    [SerializeField] private Text titleboxtext;
    [SerializeField] private Text messageboxText;
    [SerializeField] private Text closeAlertText;
    /// <summary>
    /// True from the first freezer message until CloseMessageBox. ClickPrompt uses it to decide
    /// whether a click advances the queue.
    /// </summary>
    public bool messageBoxIsOn;
    /// <summary>
    /// Records whether the box itself paused the game, so closing does not unpause a pause set by
    /// something else.
    /// </summary>
    private bool messageBoxPaused;

    void DisplayMessageBox (string message)
    {
        // The fade-in only runs for the first of a chain of freezer messages. Later ones reuse the
        // open box and only swap the text.
        if(!messageBoxIsOn)
        {
            messageBoxIsOn = true;
            FadeMessageCanvasIn ();
        }
        CanvasManager.Can.overActionMenu.DisplayMenu(false);
        GameManager.Gm.gameHasMessageOn = true;
        if (!GameManager.Gm.gameIsPaused)
        {
            GameManager.Gm.SetActivePause (true);
            messageBoxPaused = true;
        }
        // Set before the typewriter starts. ClickPrompt then treats the first click as "finish
        // printing" rather than "next message".
        promptIsPrinting = true;
        messageboxText.GetComponent<UITypeWriter> ().Init (message, true);
        // The enumerator is stored before starting it so DisplayNextMessage can stop this exact
        // instance.
        waitCloseAlertText = WaitCloseAlertText ();
        StartCoroutine (waitCloseAlertText);
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Text);
    }

    IEnumerator waitCloseAlertText;

    /// <summary>
    /// Shows the dismiss hint only after 6 s, on the separate closeAlertText, through the
    /// typewriter.
    /// </summary>
    IEnumerator WaitCloseAlertText ()
    {
        yield return new WaitForSeconds (6f);
        closeAlertText.GetComponent<UITypeWriter> ().Init ("click [lmb] or press [space]", true);
    }

    /// <summary>
    /// Clears the message flag and lifts the pause only if the box set it.
    /// </summary>
    public void CloseMessageBox ()
    {
        // The box is marked closed right away, while the 0.3 s fade-out keeps the objects active
        // until FadeMessageCompleted.
        AudioManager.Am.StopTextPrompt();
        GameManager.Gm.gameHasMessageOn = false;
        if (GameManager.Gm.gameIsPaused && messageBoxPaused)
        {
            GameManager.Gm.SetActivePause (false);
        }
        messageBoxPaused = false;
        messageboxText.text = "";
        FadeMessageCanvasOut ();
        messageBoxIsOn = false;
        PointersManager.Pm.UpdateCursorDisplay(PointersManager.CursorType.Default);
    }
    #endregion

    #region Logs
    [SerializeField] private GameObject logsbox;
    [SerializeField] private Text logsboxText;
    public CanvasGroup logsCanvasGroup;
    public RectTransform logsRectTransform;
    Sequence displayPanelSeq;
    private float logsXposition;
    [SerializeField] private AnimationCurve displayCurvePosition;
    [SerializeField] private AnimationCurve displayCurveAlpha;
    [SerializeField] private AnimationCurve hideCurveAlpha;
    
    /// <summary>
    /// Requires a non-empty messageStack, because index 0 is read and removed. Once the count
    /// passes maxLogs, the oldest entry is dropped: with the default 100, adding the 101st removes
    /// the first. The text is rebuilt newest first, each entry wrapped as "." + text + " /.\n", so
    /// an entry "x" becomes ".x /.".
    /// </summary>
    public void LogMessage()
    {
        currentLogs.Add(messageStack [0].message);
        messageStack.RemoveAt (0);
        if (currentLogs.Count > maxLogs)
        {
            currentLogs.RemoveAt (0);
        }
        string completeLog = "";
        for (int i = currentLogs.Count-1; i >=0; i--)
        {
            completeLog += "." + currentLogs [i] + " /.\n";
        }
        logsboxText.text = completeLog;

        // Recursing here continues the queue. A freezer head stops the chain by opening the box,
        // and an empty queue closes it.
        DisplayNextMessage();
    }

    /// <summary>
    /// Both branches kill the running sequence first, so a quick toggle does not leave two
    /// sequences fighting over alpha, position and scale.
    /// </summary>
    public void DisplayLogs (bool displayIt)
    {
        if (displayIt)
        {
            displayPanelSeq.Kill ();
            displayPanelSeq = DOTween.Sequence ();
            // Zero-duration steps snap the panel 100 units right and to scale 1.01. The 0.4 s
            // steps joined after them then fade it in, slide it back to logsXposition and settle
            // the scale to 1.
            displayPanelSeq.Append (logsRectTransform.DOLocalMoveX (logsXposition + 100f, 0));
            displayPanelSeq.Join (logsRectTransform.DOScale (1.01f, 0));
            displayPanelSeq.Append (logsCanvasGroup.DOFade (1f, 0.4f).SetEase (displayCurveAlpha));
            displayPanelSeq.Join (logsRectTransform.DOLocalMoveX (logsXposition, 0.4f).SetEase (displayCurvePosition));
            displayPanelSeq.Join (logsRectTransform.DOScale (1f, 0.4f).SetEase (Ease.OutCubic));
            // Clicks reach the panel only after the animation ends, so the panel cannot be used
            // while it is still moving.
            displayPanelSeq.OnComplete (() =>
            {
                logsCanvasGroup.interactable = true;
                logsCanvasGroup.blocksRaycasts = true;
            });
        }
        else
        {
            displayPanelSeq.Kill ();
            displayPanelSeq = DOTween.Sequence ();
            // Hiding fades and grows the panel but does not move it. The next show snaps the
            // position again, so the offset does not build up.
            displayPanelSeq.Append (logsCanvasGroup.DOFade (0f, 0.4f).SetEase (hideCurveAlpha));
            displayPanelSeq.Join (logsRectTransform.DOScale (1.01f, 0.4f).SetEase (Ease.OutCubic));
            displayPanelSeq.OnComplete (() =>
            {
                logsCanvasGroup.interactable = false;
                logsCanvasGroup.blocksRaycasts = false;
            });
        }

        // Prompt cards are destroyed whenever the panel is toggled either way. Since
        // DisplayNextMessage makes no cards while the log panel is current, cards only build up
        // while it is closed.
        promptbox.SetActive (displayIt);
        foreach (Transform child in promptBoxCont.transform)
        {
            Destroy (child.gameObject);
        }
    }
    #endregion

    #region Prompt
    [SerializeField] private GameObject promptbox;
    [SerializeField] private GameObject promptBoxCont;
    [SerializeField] private GameObject promptCardPrefab;
    public bool promptIsPrinting;

    /// <summary>
    /// The first click finishes the typewriter at once. A later click, with the box open, logs and
    /// pops the shown freezer message, which moves on to the next one or closes the box.
    /// </summary>
    public void ClickPrompt()
    {
        if(promptIsPrinting)
        {
            messageboxText.GetComponent<UITypeWriter> ().EndPrint ();
        }
        else if(!promptIsPrinting && messageBoxIsOn)
        {
            LogMessage();
        }
    }

    /// <summary>
    /// Each call adds a card without removing old ones. Cards are cleared only in DisplayLogs.
    /// </summary>
    void DisplayPrompt (string message)
    {
        promptbox.SetActive (true);
        GameObject _promptCard = Instantiate (promptCardPrefab);
        _promptCard.GetComponent<UIPromptCard> ().mText.GetComponent<UITypeWriter> ().Init ("." + message + " /.", false);
        // Passing false keeps the prefab's local layout values instead of its world position, so
        // the card fits the container.
        _promptCard.transform.SetParent (promptBoxCont.transform, false);
        // The newest card goes on top, matching the newest-first order of the log text.
        _promptCard.transform.SetAsFirstSibling ();
    }
    #endregion

    #region Animation

    /// <summary>
    /// The veil and box are activated before the fade, and raycasts are blocked at once, so clicks
    /// cannot reach the game during the 0.3 s fade.
    /// </summary>
    void FadeMessageCanvasIn()
    {
        CanvasManager.Can.FadeHud(true);
        messagebox.SetActive (true);
        messageveil.SetActive (true);
        messageCanvasGp.blocksRaycasts = true;
        messageCanvasGp.DOFade (1, 0.3f).SetEase (Ease.OutCubic);
    }

    void FadeMessageCanvasOut()
    {
        // The objects are deactivated only when the fade completes, so the fade-out is visible.
        // The HUD and tile-action calls run at once.
        messageCanvasGp.DOFade (0f, 0.3f).SetEase (Ease.OutCubic).OnComplete (FadeMessageCompleted);
        CanvasManager.Can.FadeHud (false);
        GameManager.Gm.StoreAllTileActions ();
        CanvasManager.Can.UpdateTeamCardPlugin (true);
    }
    void FadeMessageCompleted()
    {
        messagebox.SetActive (false);
        messageveil.SetActive (false);
    }
    #endregion

    #region Title
    /// <summary>
    /// Shares messageCanvasGp with the message box. Raycasts are off so the title does not block
    /// input. The sequence is a 1.6 s fade in, a 1.2 s hold, then a 0.3 s fade out, about 3.1 s in
    /// all.
    /// </summary>
    public void DisplayTitle (string title)
    {
        titleboxtext.text = title;
        titleboxtext.gameObject.SetActive (true);
        messageveil.SetActive (true);
        messageCanvasGp.blocksRaycasts = false;
        messageCanvasGp.DOFade (1, 1.6f).SetEase (Ease.OutCubic).OnComplete (TitleFadeIn);
    }

    void TitleFadeIn()
    {
        // SetDelay supplies the hold time before the fade-out begins.
        messageCanvasGp.DOFade (0, 0.3f).SetDelay (1.2f).SetEase (Ease.OutCubic).OnComplete (TitleFadeOut);
    }

    void TitleFadeOut()
    {
        // Restores raycast blocking, which the message box expects the group to have.
        messageCanvasGp.blocksRaycasts = true;
        titleboxtext.gameObject.SetActive (false);
        messageveil.SetActive (false);
    }
    #endregion

    #region colors
    /// <summary>
    /// RGBA hex strings placed inside the color tags of the messages. They must be set before
    /// InitMessageList reads them, which holds because field initializers run before Awake.
    /// </summary>
    private string textColor_0 = "#52AEBCFF"; // blue
    private string textColor_1 = "#50E3C2FF"; // green
    private string textColor_2 = "#FF6F00FF"; // orange
    private string textColor_3 = "#FF2E5FFF"; // red
    private string textColor_4 = "#C13CADff"; // purple
    private string textColor_5 = "#F9F8F4ff"; // cream
    private string textColor_6 = "#A6C4E7ff"; // grey-blue
    private string textColor_7 = "#BEE358ff"; // yellow
    #endregion        
}
