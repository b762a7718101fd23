// The small scenes: the first scene (managers kept across scenes), landing, gameover and gameended.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static B;

public static class Scenes
{
    /// <summary>
    /// Each label becomes one GlobalDataItem in SaveManager's curGlobalData. ItemCoreSlot's
    /// elementLabel and the towers' MainKeyLabel (for example mainKeyActiveEntropy) read these
    /// flags back through GetGlobalDataItem by the same strings.
    /// </summary>
    public static readonly string[] GlobalLabels = { "mainKeyActiveEmpathy", "mainKeyActiveEnergy", "mainKeyActiveMemory", "mainKeyActiveEntropy",
        "elementActiveEnergy", "elementActiveEntropy", "elementActiveEmpathy", "elementActiveMemory" };

    /// <summary>
    /// Builds the first scene: the camera, the managers, and a pointer canvas holding the neutral
    /// and text pointers. AudioManager and ItemsManager call DontDestroyOnLoad in Awake, so they
    /// outlive this scene.
    /// </summary>
    public static void Root()
    {
        Camera();
        Add<RootManager>(Go("RootManager"));
        Add<SaveManager>(Go("SaveManager"), "curGlobalData", GlobalLabels.Select(l => new GlobalDataItem(l)).ToList());
        var audio = Go("AudioManager");
        // The string keys match AudioManager's serialized fields. shots, ambiances and alerts are
        // lists, which PlayShot, PlayAmbiance and PlayAlert index into.
        Add<AudioManager>(audio, "windowOpen", Src(audio, "WindowOpen"), "buttonOver", Src(audio, "ButtonOver"),
            "unitSel", Src(audio, "UnitSel"), "unitAct", Src(audio, "UnitAct"), "shots", L(Src(audio, "Shot")),
            "ambiances", L(Src(audio, "Ambiance")), "alerts", L(Src(audio, "AlertEnergy")), "textPrompt", Src(audio, "TextPrompt"));
        Add<UnitsManager>(Go("UnitsManager"));
        Add<ItemsManager>(Go("ItemsManager"));

        var pc = Canvas("Pointers");
        var n = Group("PointerNeutral", pc);
        var circle = Group("Circle", n);
        // The same circle object is given both as circleRect and as circleAlpha.
        Add<PointerNeutral>(n, "thisCanvasGroup", n, "dotCanvasGroup", Group("Dot", n), "circleRect", circle, "circleAlpha", circle,
            "arrow1Rect", Ui("Arrow1", n), "arrow2Rect", Ui("Arrow2", n), "arrow3Rect", Ui("Arrow3", n));
        var tp = Group("PointerText", pc, 0);
        var tc = Group("Circle", tp);
        Add<PointerText>(tp, "thisCanvasGroup", tp, "dotCanvasGroup", Group("Dot", tp), "arrowCanvasGroup", Group("Arrow", tp),
            "circleRect", tc, "circleAlpha", tc);
        Add<PointersManager>(pc, "pointerNeutral", n, "pointerText", tp, "thisRectTransform", pc);
    }

    /// <summary>
    /// The buttons read RootManager.Rm while the scene is being built, so Root must already have
    /// run and created RootManager.
    /// </summary>
    public static void Landing()
    {
        Camera();
        var lm = Go("LandingManager");
        var canvas = Canvas("LandingCanvas");
        var prefs = Prefs(canvas, "PrefsPanel", false, 1, true);
        // The preferences panel is built inactive. Back hides it and Preferences shows it by
        // calling SetActive on the panel itself.
        Btn("Back", prefs, "back", prefs, "SetActive", new object[] { false });
        Btn("NewGame", canvas, "new game", RootManager.Rm, "NewGame", null);
        Btn("Continue", canvas, "continue", RootManager.Rm, "ContinueGame", null);
        Btn("Preferences", canvas, "preferences", prefs, "SetActive", new object[] { true });
        Btn("Quit", canvas, "quit", RootManager.Rm, "QuitApp", null);
        // The form and its field go to both UISaveNameForm and LandingManager. LandingManager's
        // InitNewGameField clears and focuses this same InputField.
        var form = Group("SaveNameForm", canvas, 0, false);
        Txt("Label", form, "name your save");
        var field = Ui("SaveNameField", form);
        field.tag = "Input";
        var input = field.AddComponent<InputField>();
        Add<UISaveNameForm>(form, "saveNameField", input, "enterNote", Txt("EnterNote", form, "press [enter]", false));
        Add<LandingManager>(lm, "saveNameForm", form, "saveNameField", input);
        Add<LandingUI>(canvas);
    }

    /// <summary>The preferences panel of the landing and of the in-game menu.</summary>
    public static GameObject Prefs(GameObject parent, string name, bool active, float alpha, bool on)
    {
        var p = Group(name, parent, alpha, on, active);
        Txt("Heading", p, "preferences");
        Slider S(string n, string label)
        {
            var g = Ui(n, p);
            Txt("Label", g, label);
            var s = g.AddComponent<Slider>();
            s.minValue = 0.1f;
            s.maxValue = 3f;
            return s;
        }
        var res = Ui("Resolutions", p);
        Add<PrefsMenu>(p, "mouseSensitivitySlider", S("MouseSensitivity", "mouse sensitivity"),
            "padSensitivitySlider", S("PadSensitivity", "pad sensitivity"), "keyboardSensitivitySlider", S("KeyboardSensitivity", "keyboard sensitivity"),
            "resolutionButtonPrefab", Prefabs.ResolutionButton, "resolutionsContainer", res, "radioSelectorGroup", Add<RadioSelectorGroup>(res));
        return p;
    }

    /// <summary>
    /// GameOverUI gets this scene's GameOverManager instance. Retry calls LoadSave on RootManager.
    /// </summary>
    public static void GameOver()
    {
        Camera();
        var gm = Add<GameOverManager>(Go("GameOverManager"));
        var canvas = Canvas("GameOverCanvas");
        Txt("Heading", canvas, "game over");
        Btn("Retry", canvas, "retry", RootManager.Rm, "LoadSave", null);
        Btn("Title", canvas, "title", RootManager.Rm, "ExitGame", null);
        Btn("Quit", canvas, "quit", RootManager.Rm, "QuitApp", null);
        Add<GameOverUI>(canvas, "gameOverManager", gm);
    }

    /// <summary>
    /// Unlike GameOver, this scene adds no manager or UI component, only a heading and two buttons.
    /// </summary>
    public static void GameEnded()
    {
        Camera();
        var canvas = Canvas("GameEndedCanvas");
        Txt("Heading", canvas, "the end");
        Btn("Title", canvas, "title", RootManager.Rm, "ExitGame", null);
        Btn("Quit", canvas, "quit", RootManager.Rm, "QuitApp", null);
    }
}
