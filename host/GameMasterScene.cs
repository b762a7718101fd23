// The "GameMaster" scene: the in-game managers, the HUD with its panels, the message box, the action ring and
// the map panel (one map level per level file). Levels load into it additively.
using System.IO;
using System.Linq;
using Cinemachine;
using Managers;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static B;

/// <summary>
/// Objects are created first and components last, so every field that Add or Set fills can point at
/// an object that already exists.
/// </summary>
public static class GameMasterScene
{
    public static void Build()
    {
        var cam = Camera();
        // Objects are made in the order their managers must wake up.
        var gmObj = Go("GameManager");
        var mmObj = Go("MasterManager");
        var dmObj = Go("DialogboxManager");
        var tmObj = Go("TeamManager");
        var mapObj = Go("MapManager");
        var misc = Go("Managers");
        var rig = Go("CameraRig");
        var canvas = Canvas("Canvas");

        // The fade screen starts fully opaque black. Because Img turns raycasts off, it hides the
        // scene without blocking the pointer.
        var fadeScreen = Img("FadeScreen", canvas);
        fadeScreen.color = new Color(0, 0, 0, 1);
        // Group with alpha 0 and on false leaves the alert invisible and transparent to the
        // pointer.
        var pause = Group("PauseAlert", canvas, 0, false);
        Txt("Label", pause, "pause");

        // HUD
        var hud = Group("Hud", canvas, 0, false);
        // Group set blocksRaycasts to false; turning it back on makes the transparent HUD catch
        // the pointer. Interactable stays false, so HostGame.Reachable treats the HUD's buttons as
        // unreachable until that flag is raised.
        hud.GetComponent<CanvasGroup>().blocksRaycasts = true;
        var teamCards = Ui("TeamCards", hud);
        var slotText = Tmp("AvailableSlots", hud);
        var energy = Ui("Energy", hud);
        // The leak alert starts inactive as well as invisible.
        var leak = Group("LeakAlert", energy, 1, false, false);
        Txt("Label", leak, "structure leak");
        // Arguments are evaluated left to right, so the Find for "GridCur" runs after the Group
        // call earlier in this same list has created that object.
        var energyUi = Add<UIRessourcesAmount>(energy, "eGridMax", Ui("GridMax", energy), "eGridCur", Group("GridCur", energy, 1, false),
            "eGridCurCanvas", energy.transform.Find("GridCur").gameObject, "slotItemMax", Prefabs.SlotMax, "slotItemCur", Prefabs.SlotCur,
            "totalResource", Tmp("EnergyMax", energy), "leakAlertCanvas", leak);
        var alertEnergy = Group("AlertEnergy", hud, 0, false, false);
        Txt("Label", alertEnergy, "energy low");
        // The group object is given for "canvasGroup", and Conv turns it into its CanvasGroup if
        // the field has that type.
        Add<AlertEnergy>(alertEnergy, "canvasGroup", alertEnergy);
        var hudButtons = Ui("Buttons", hud);
        // The canvas manager is added before the HUD buttons because they name it as their click
        // target.
        var can = canvas.AddComponent<CanvasManager>();
        var configBtn = HudButton("ConfigButton", hudButtons, "vessels.config", can, "ButtonCallConfig");
        var mapBtn = HudButton("MapButton", hudButtons, "map", can, "ButtonCallMap");
        var logBtn = HudButton("LogButton", hudButtons, "log", can, "ButtonCallLog");
        var menuBtn = HudButton("MenuButton", hudButtons, "menu", can, "ButtonCallMenu");
        // Help is a plain button: one persistent call, no arguments, and no HUD animation.
        Btn("HelpButton", hudButtons, "help", can, "ToggleHelpDisplay", null);

        var scanCards = Ui("ScanCards", canvas);
        var info = Group("InfoCard", canvas, 0, false, false);
        var infoName = Txt("Name", info);
        // The info card's name and type texts each get a UITypeWriter, like the message texts
        // below.
        infoName.gameObject.AddComponent<UITypeWriter>();
        var infoType = Txt("Type", info);
        infoType.gameObject.AddComponent<UITypeWriter>();
        var infoCard = Add<InfoUnitCard>(info, "textName", infoName, "textType", infoType, "lifeContainer", Ui("Life", info),
            "lifePointMarker", Prefabs.LifeMarker, "shieldsContainer", Ui("Shields", info), "shieldsPointMarker", Prefabs.ShieldMarker,
            "fireContainer", Ui("Fire", info), "firePointMarker", Prefabs.FireMarker);
        // The game-over panel and the help board start inactive.
        var gameOverPanel = Ui("GameOverPanel", canvas, false);
        Txt("Label", gameOverPanel, "game over");
        var help = Ui("HelpBoard", canvas, false);
        Txt("Label", help, "[tab] next unit  [1-9] select a unit  [space] close the message  [arrows] or [wasd] orient the camera  " +
                           "hold [left mouse button] on a tile for its actions");

        // vessels.config panel
        var config = Group("ConfigPanel", canvas, 0, false);
        // The blocker sits inside the panel, so while the panel's group blocks raycasts, a click
        // off the panel's contents lands on it.
        Blocker(config);
        Txt("Heading", config, "vessels.config");
        var stats = Ui("TeamStats", config);
        var res = Ui("Resources", config);
        Txt("EnergyLabel", res, "energy");
        Txt("CellsLabel", res, "cells");
        // Energy and cells each get a text and grids, but only energy gets a maximum grid.
        var resStats = Add<UIRessourcesStats>(res, "eText", Txt("Energy", res), "eGridMax", Ui("EnergyMax", res), "eGridCur", Ui("EnergyCur", res),
            "cText", Txt("Cells", res), "cGridCur", Ui("CellsCur", res), "slotItemMax", Prefabs.SlotMax, "slotItemCur", Prefabs.SlotCur);

        // map panel
        var map = Group("MapPanel", canvas, 0, false);
        Blocker(map);
        Txt("Heading", map, "map");
        var levels = Ui("Levels", map);
        var paths = Ui("Paths", map);
        // Without a levels folder, the map gets no levels. Files are ordered by their full path
        // string, so "level10.txt" comes before "level2.txt".
        if (Directory.Exists(HostGame.LevelsDir))
            foreach (var file in Directory.GetFiles(HostGame.LevelsDir, "level*.txt").OrderBy(f => f))
                MapLevel(levels, paths, Level.Parse(file));
        // Each list is a container with a heading. UIMapManager receives the container and a
        // "Labels" child made for it.
        GameObject List(string name, string heading)
        {
            var g = Ui(name, map);
            Txt("Heading", g, heading);
            return g;
        }
        var current = List("Current", "companions");
        var saved = List("Saved", "in stasis");
        var lost = List("Lost", "lost");

        // log panel, menu panel and preferences
        var log = Group("LogPanel", canvas, 0, false);
        Blocker(log);
        var menu = Group("MenuPanel", canvas, 0, false);
        Blocker(menu);
        var mainMenu = Ui("MainMenu", menu);
        // The preferences menu is built inside the menu panel. Its back button starts inactive.
        var prefs = Scenes.Prefs(menu, "PrefsMenu", true, 0, false);
        var prefsBack = Btn("PrefsBack", menu, "back", can, "HidePrefsMenu", null);
        prefsBack.gameObject.SetActive(false);

        // message box, prompts and titles
        var msg = Group("Message", canvas, 0);
        // The veil and the box start inactive, while the message group is transparent but blocks
        // raycasts and is interactable.
        var veil = Ui("MessageVeil", msg, false);
        Blocker(veil);
        var box = Ui("MessageBox", msg, false);
        // The tag makes the box count as a button, the way HudButton and Btn tag theirs.
        box.tag = "Button";
        var boxText = Txt("MessageText", box);
        boxText.gameObject.AddComponent<UITypeWriter>();
        var closeAlert = Txt("CloseAlert", box);
        closeAlert.gameObject.AddComponent<UITypeWriter>();
        // The title starts inactive.
        var title = Txt("Title", msg, "", false);
        var promptBox = Ui("PromptBox", canvas);
        var prompts = Ui("Prompts", promptBox);

        // the action ring that follows the pointer
        var ring = Group("OverActionMenu", canvas, 0, false);
        ((RectTransform)ring.transform).sizeDelta = new Vector2(200, 200);
        // The overlay is a sibling of the ring, not a child, so the two fade through separate
        // groups.
        var overlay = Group("OverlayBg", canvas, 0, false);
        var buttons = Ui("Buttons", ring);
        // Each pointer state is a transparent group with a one-word label.
        GameObject Pointer(string name, string text)
        {
            var g = Group(name, ring, 0);
            Txt("Label", g, text);
            return g;
        }
        // Field name and value pairs for OverActionMenu are gathered here and handed to Add as one
        // array further down.
        var ringFields = new System.Collections.Generic.List<object> {
            "canvasGroup", ring, "overlayBgCanvasGroup", overlay, "menuRectTransform", ring, "buttonsCont", buttons,
            "pointerIcoRect", Ui("PointerIco", ring), "pointerMoveCg", Pointer("PointerMove", "move"),
            "pointerNotMoveCg", Pointer("PointerNotMove", "no action"), "pointerUnitCg", Pointer("PointerUnit", "select"),
            "pointerAbordCg", Pointer("PointerAbord", "abort"), "pointerNullCg", Pointer("PointerNull", ""),
            "mainCircle", Img("MainCircle", ring), "label", Txt("ActionLabel", ring) };
        var cost = Group("Cost", ring, 0);
        // The cost readout's energy text and two background images all live inside the "Cost"
        // group.
        ringFields.AddRange(new object[] { "costInfos", cost, "eTxt", Txt("EnergyCost", cost), "eBgLeft", Img("Left", cost), "eBgRight", Img("Right", cost) });
        // Each entry gives the OverActionMenu field, the object name and the label. HostGame.Act
        // matches the object name, so "act C R repair" reaches the button stored in btnHeal.
        foreach (var (field, name, label) in new[] {
                     ("btnMoveTileUp", "MoveTileUp", "lift tile up"), ("btnMoveTileDown", "MoveTileDown", "lift tile down"),
                     ("btnConvert", "Convert", "control"), ("btnHeal", "Repair", "repair"), ("btnSwapTile", "SwapTile", "swap tile"),
                     ("btnDisband", "Disband", "disband"), ("btnHack", "Hack", "hack"), ("btnFlatten", "Flatten", "level tiles"),
                     ("btnDecoy", "Decoy", "decoy"), ("btnRespawn", "Respawn", "echo transfer"), ("btnFollowAll", "FollowAll", "all follow"),
                     ("btnUnFollowAll", "UnfollowAll", "all stay"), ("btnFollow", "Follow", "follow"), ("btnUnFollow", "Unfollow", "stay") })
        {
            // Every action button is its own transparent group under "Buttons", and the ring looks
            // them up there.
            var b = Group(name, buttons, 0);
            Txt("Label", b, label);
            Add<OverActionButton>(b, "label", label, "ico", Ui("Ico", b), "outline", Img("Outline", b));
            ringFields.Add(field);
            ringFields.Add(b);
        }
        // The fader is built visible and blocking (alpha 1, on). Its half-black blocker covers the
        // screen until the fader's group is lowered.
        var fader = Group("Fader", canvas);
        Blocker(fader);

        // components, now that everything they point at exists
        var freeLook = Add<CinemachineFreeLook>(cam);
        // The free-look's vertical axis starts halfway along its range.
        freeLook.m_YAxis.Value = 0.5f;
        var profile = new PostProcessProfile();
        // The profile gets a depth-of-field effect and reaches the rig's volume through
        // sharedProfile.
        profile.AddSettings<DepthOfField>();
        Add<GameManager>(gmObj, "pauseActiveAlert", pause, "uIRessourcesAmount", energyUi, "uIAlertEnergy", alertEnergy,
            "pfLaserShot001", Prefabs.Shot, "prefab_unit", Prefabs.Unit, "prefabItemDecoy", Prefabs.Decoy);
        Add<MasterManager>(mmObj, "faderCanvasGroup", fader);
        // One object can fill several fields: log is given for the panel, its canvas group and its
        // RectTransform, and Conv picks what each field's type needs.
        var dm = Add<DialogboxManager>(dmObj, "messageveil", veil, "messageCanvasGp", msg, "messagebox", box, "titleboxtext", title,
            "messageboxText", boxText, "closeAlertText", closeAlert, "logsbox", log, "logsboxText", Txt("Logs", log),
            "logsCanvasGroup", log, "logsRectTransform", log, "promptbox", promptBox, "promptBoxCont", prompts, "promptCardPrefab", Prefabs.PromptCard);
        // The box's click calls ClickPrompt, the same call HostGame makes for the Space key.
        On(box.AddComponent<Button>(), dm, "ClickPrompt", null);
        Add<TeamManager>(tmObj, "playerStatsPrefab", Prefabs.StatsGroup, "playerStatsEmptyPrefab", Prefabs.StatsEmpty,
            "unassignedPluginPrefab", Prefabs.PluginForAssignCont, "teamStatsDisplay", stats, "configCanvasGroup", config,
            "configRectTransform", config, "teamStatsDisplayListCont", Ui("Vessels", stats), "teamStatsDisplayPlugCont", Ui("Plugins", stats),
            "ressourcesDisplayCont", resStats, "cellsAmountText", Txt("CellsAmount", config));
        // The map manager gets only the tile prefab.
        Add<MapManager>(mapObj, "tilePrefab", Prefabs.Tile);
        Add<TriggerManager>(misc);
        Add<EffectsManager>(misc, "pfDeathFx", Prefabs.DeathFx);
        // The trigger, effects and companion-stasis managers share the "Managers" object.
        Add<CompanionsStasis>(misc);
        var volume = Add<PostProcessVolume>(rig);
        volume.sharedProfile = profile;
        // The camera manager gets the rig's volume, the camera object and the free-look added
        // above.
        Add<CameraManager>(rig, "levelsVolume", volume, "camTranform", cam, "mainCamCnm", freeLook);
        // The gathered pairs go in as one params array, 13 fixed fields plus one per action
        // button.
        Add<OverActionMenu>(ring, ringFields.ToArray());
        // The map panel fills mapBoard, mapCanvasGroup and mapRectTransform. Each portal, unit,
        // door, item and element state gets its own picture.
        Add<UIMapManager>(map, "mapBoard", map, "mapCanvasGroup", map, "mapRectTransform", map,
            "unitPictEnemy", Prefabs.Pict["enemy"], "unitPictErrand", Prefabs.Pict["errand"], "unitPictLeft", Prefabs.Pict["left"],
            "unitPictLost", Prefabs.Pict["lost"], "unitLabel", Prefabs.UnitLabel, "doorClosePict", Prefabs.Pict["doorClose"],
            "doorOpenPict", Prefabs.Pict["doorOpen"], "itemUsedPict", Prefabs.Pict["itemUsed"], "itemDefaultPict", Prefabs.Pict["itemDefault"],
            "elementOffPict", Prefabs.Pict["elementOff"], "elementOnPict", Prefabs.Pict["elementOn"], "UiMapLevelsCont", levels,
            "UiMapPathsCont", paths, "currentMainCont", current, "currentLabelCont", Ui("Labels", current),
            "savedMainCont", saved, "savedLabelCont", Ui("Labels", saved), "lostMainCont", lost, "lostLabelCont", Ui("Labels", lost));
        // The canvas manager got its defaults when it was added. Set now fills its references. The
        // empty scan card list and the two blank curves are given explicitly.
        Set(can, "teamCardsHolder", teamCards, "teamCardsEmptyHolder", Ui("TeamCardsEmpty", hud), "teamUnitCard", Prefabs.TeamCard,
            "teamUnitCardEmpty", Prefabs.TeamCardEmpty, "availableSlotText", slotText, "scanCardsList", L<ScanCard>(),
            "scanCardsContainer", scanCards, "scanCardPrefab", Prefabs.ScanCard, "uiRessourcesAmount", energyUi, "infoUnitCard", infoCard,
            "gameOverPanel", gameOverPanel, "fadeScreen", fadeScreen, "helpBoard", help, "mainMenu", mainMenu, "mainMenuCanvasGroup", menu,
            "mainMenuRectTransform", menu, "displayMainMenuCurveAlpha", new AnimationCurve(), "hideMainMenuCurveAlpha", new AnimationCurve(),
            "prefsMenu", prefs, "prefsMenuBtn", prefsBack, "mapUIButtonHud", mapBtn, "configUIButtonHud", configBtn,
            "logUIButtonHud", logBtn, "menuUIButtonHud", menuBtn, "canvasGroup", hud, "btnUnitconfig", configBtn,
            "overActionMenu", ring.GetComponent<OverActionMenu>());
        // The menu buttons call the master manager, found again through the object that carries
        // it.
        Btn("Restart", mainMenu, "restart", mmObj.GetComponent<MasterManager>(), "GameRestart", null);
        Btn("ExitToTitle", mainMenu, "exit to title", mmObj.GetComponent<MasterManager>(), "GameExit", null);
        Btn("QuitGame", mainMenu, "quit", mmObj.GetComponent<MasterManager>(), "GameQuit", null);
        Btn("Preferences", mainMenu, "preferences", can, "DisplayPrefsMenu", null);
        // Back from the main menu makes the same call as the HUD menu button.
        Btn("MenuBack", mainMenu, "back", can, "ButtonCallMenu", null);
    }

    /// <summary>A HUD panel button: its click plays the button's own animation, then calls the panel switch.</summary>
    static UIButtonHud HudButton(string name, GameObject parent, string label, CanvasManager can, string method)
    {
        var g = Ui(name, parent);
        g.tag = "Button";
        // The blinking dot starts inactive under the button.
        var blink = Ui("DotBlink", g, false);
        Txt("Label", blink, "(new)");
        var dot = Img("Dot", g);
        // dot fills three fields and blink two, each converted to the field's type. The button's
        // own canvas group is made by Cg, visible and on.
        var hb = Add<UIButtonHud>(g, "dotBlink", blink, "dotBlinkRectTransform", blink, "dot", dot, "dotImage", dot, "dotRectTransform", dot,
            "background", Img("Background", g), "label", Txt("Label", g, label), "thisCanvasGroup", Cg(g));
        // Two triples give two persistent listeners in order: the button's own CustomPointerclick,
        // then the canvas manager's panel method.
        On(g.AddComponent<Button>(), hb, "CustomPointerclick", null, can, method, null);
        return hb;
    }

    /// <summary>
    /// One map level per level file, named as the level; a portal image per portal item, named as its id without
    /// "portal_"; a path per portal, named "from_to".
    /// </summary>
    static void MapLevel(GameObject levels, GameObject paths, Level.Data data)
    {
        // Each level group starts transparent but blocks the pointer, and is named by the level
        // name that UIMapManager paths and HostGame.Show use.
        var g = Group(data.Name, levels, 0);
        Txt("Name", g, data.Name);
        // ToArray creates the portal images at once, before MapLevel's fields are set. The first
        // seven characters of each id are dropped, so "portal_b2" becomes "b2".
        var portals = data.Items.Where(i => i.Type == "portal").Select(i =>
        {
            var p = Img(i.Id.Substring("portal_".Length), g);
            // Portals start grey. HostGame.PortalState reads (0.5, 0.5, 0.5) as "unknown".
            p.color = new Color(0.5f, 0.5f, 0.5f, 1);
            return p.gameObject;
        }).ToArray();
        Add<MapLevel>(g, "levelName", data.Name, "portals", portals, "ItemCont", Ui("Items", g), "DoorsCont", Ui("Doors", g),
            "ErrandsCont", Ui("Errands", g), "EnnemyCont", Ui("Enemies", g), "ElementsCont", Ui("Elements", g), "frameImage", Img("Frame", g));
        // Only portals with a "to" value get a path. Level "level1" with a portal to "level2"
        // gives a path object "level1_level2".
        foreach (var i in data.Items.Where(i => i.Type == "portal" && i.Get("to") != null))
        {
            var p = Group(data.Name + "_" + i.Get("to"), paths, 0);
            Txt("Label", p, "path " + data.Name + " > " + i.Get("to"));
        }
    }
}
