// The prefabs the scripts instantiate, built once per start as assets: blank art with the components, children
// and references that the scripts read.
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using static B;

public static class Prefabs
{
    public static GameObject Unit, Tile, Shot, Decoy, DeathFx, TeamCard, TeamCardEmpty, LifeMarker, ShieldMarker, FireMarker,
        ScanCard, AttackPict, PromptCard, StatsGroup, StatsEmpty, PluginForAssignCont, PluginToAssign, SlotMax, SlotCur,
        UnitLabel, ResolutionButton;
    public static Dictionary<string, GameObject> Pict = new Dictionary<string, GameObject>();

    /// <summary>
    /// Make rebuilds every static prefab on each call, and the order matters. Unit and Tile come
    /// first. LifeMarker and ShieldMarker must exist before MakeTeamCard, which stores them as
    /// point markers. AttackPict must exist before the ScanCard component takes it, and
    /// PluginToAssign before MakeStatsGroup hands it to each slot list. Level.Build instantiates
    /// Prefabs.Tile and Prefabs.Unit, so this has to run before any level is built.
    /// </summary>
    public static void Make()
    {
        // Pict is emptied first, so after a rerun it holds only the pictures made by this call's
        // loop.
        Pict.Clear();
        MakeUnit();
        MakeTile();

        // The shot's effects, lights and particle system are separate children, and each one is
        // handed to Shot001 under its own field name in a single name/value argument list.
        Shot = Prefab("LaserShot001");
        var ps = Go("Particles", Shot).AddComponent<ParticleSystem>();
        Add<Shot001>(Shot, "ps", ps, "fireFx", Go("FireFx", Shot, false), "impactFx", Go("ImpactFx", Shot, false),
            "shieldFx", Go("ShieldFx", Shot, false), "fireLight", Go("FireLight", Shot, false).AddComponent<Light>(),
            "impactLight", Go("ImpactLight", Shot, false).AddComponent<Light>());

        Decoy = Prefab("ItemDecoy");
        // The decoy's item type is set here directly. Unlike level items, no file entry supplies
        // it when Level.Build runs.
        Add<Item>(Decoy).itemDatas.itemType = ItemDatas.ItemType.decoy;
        Add<ItemDecoy>(Decoy);
        DeathFx = Prefab("DeathFx");

        // Turning raycastTarget off keeps these UI images from catching pointer events meant for
        // what lies beneath them.
        SlotMax = Prefab("SlotMax", true); SlotMax.AddComponent<Image>().raycastTarget = false;
        SlotCur = Prefab("SlotCur", true); SlotCur.AddComponent<Image>().raycastTarget = false;
        ShieldMarker = Prefab("ShieldMarker", true); ShieldMarker.AddComponent<Image>().raycastTarget = false;
        FireMarker = Prefab("FireMarker", true);
        LifeMarker = Prefab("LifeMarker", true);
        // LifeMarker is finished here because MakeTeamCard, called next, passes it on as the
        // card's lifePointMarker.
        Add<LifePointMarker>(LifeMarker, "dot", Img("Dot", LifeMarker), "frame", Img("Frame", LifeMarker));

        MakeTeamCard();
        TeamCardEmpty = Prefab("TeamUnitCardEmpty", true);

        ScanCard = Prefab("ScanCard", true);
        AttackPict = Prefab("AttackPict", true);
        // The Background, SelectLine and Status objects are each passed twice, once for a
        // RectTransform field and once for a CanvasGroup field, so a single child fills both
        // references.
        var texts = Ui("Texts", ScanCard);
        var bg = Group("Background", ScanCard, 0);
        var line = Group("SelectLine", ScanCard, 0);
        var status = Group("Status", ScanCard, 0);
        Add<ScanCard>(ScanCard, "thisCanvasGroup", Cg(ScanCard, 0), "thisRectTransform", ScanCard, "backgroundRectTransform", bg,
            "backgroundCanvasGroup", bg, "selectLineRectTransform", line, "selectLineCanvasGroup", line, "textGroupRectTransform", texts,
            "statusRectTransform", status, "statusImage", Img("StatusImage", status), "statusCanvasGroup", status,
            "textLabel", Tmp("Kind", texts), "textId", Tmp("Id", texts), "textNote", Tmp("Note", texts),
            "statsContainer", Ui("Stats", ScanCard), "attackPictPrefab", AttackPict);

        PromptCard = Prefab("PromptCard", true);
        var pt = Txt("Prompt", PromptCard);
        // The typewriter component goes on the same game object as the prompt text, and
        // UIPromptCard is given that text as mText.
        pt.gameObject.AddComponent<UITypeWriter>();
        Add<UIPromptCard>(PromptCard, "mText", pt);

        PluginToAssign = Prefab("PluginToAssign", true);
        Add<UIPluginToAssign>(PluginToAssign, "label", Txt("Label", PluginToAssign));
        MakeStatsGroup();
        StatsEmpty = Prefab("StatsEmpty", true);
        Txt("Label", StatsEmpty, "empty slot");

        // This prefab is kept only in a local. It is reachable solely through the container's
        // pluginForAssignPrefab field, not through a static.
        var forAssign = Prefab("PluginForAssign", true);
        Add<UIPluginForAssign>(forAssign, "label", Txt("Label", forAssign), "ico", Ui("Ico", forAssign));
        PluginForAssignCont = Prefab("PluginForAssignCont", true);
        PluginForAssignCont.AddComponent<Image>().raycastTarget = false;
        Add<UIPluginForAssignCont>(PluginForAssignCont, "label", Txt("Label", PluginForAssignCont), "pluginForAssignPrefab", forAssign,
            "pluginForAssignList", Ui("UnitList", PluginForAssignCont, false));

        UnitLabel = Prefab("UnitLabel", true);
        UnitLabel.AddComponent<Text>().raycastTarget = false;
        // Each pair gives the Pict key, also used as the "Pict_" prefab name suffix, and the label
        // text. There are ten keys in all.
        foreach (var (key, text) in new[] { ("enemy", "enemy"), ("errand", "errand"), ("left", "left companion"), ("lost", "lost companion"),
                     ("doorClose", "door closed"), ("doorOpen", "door open"), ("itemUsed", "item used"), ("itemDefault", "item"),
                     ("elementOff", "element off"), ("elementOn", "element on") })
        {
            var p = Prefab("Pict_" + key, true);
            Txt("Label", p, text);
            Pict[key] = p;
        }

        ResolutionButton = Prefab("ResolutionButton", true);
        // This gets the same "Button" tag as the team card, its range toggle and the AddPlugin
        // buttons.
        ResolutionButton.tag = "Button";
        var resLabel = Txt("Label", ResolutionButton);
        var sel = Group("Active", ResolutionButton, 0);
        Txt("Mark", sel, "[selected]");
        Add<ResolutionButton>(ResolutionButton, "label", resLabel, "activeIcon", sel);
    }

    /// <summary>
    /// Mesh builds one body variant with the four attachment points UnitMesh reads. MakeUnit calls
    /// it once for each of its seven unit-mesh fields, so every kind gets its own prefab.
    /// </summary>
    static GameObject Mesh(string name)
    {
        var m = Prefab(name);
        Add<UnitMesh>(m, "firePoint", Go("FirePoint", m), "impactPoint", Go("ImpactPoint", m),
            "plugSlotLeft", Go("PlugSlotLeft", m), "plugSlotRight", Go("PlugSlotRight", m));
        return m;
    }

    static void MakeUnit()
    {
        var u = Unit = Prefab("Unit");
        u.AddComponent<Collider>().radius = 0.4f;
        var main = Go("MainContainer", u);
        Go("MeshContainer", main);
        var linkObj = Go("LinkRay", u, false);
        var ray = Add<UnitLinkRay>(linkObj, "linkRay", Go("Link", linkObj).AddComponent<LineRenderer>(),
            "alertRay", Go("Alert", linkObj).AddComponent<LineRenderer>());
        var ui = Ui("UnitCanvas", u);
        ui.AddComponent<Canvas>();
        var nums = Group("Nums", ui);
        var numList = new List<GameObject>();
        // The list index is one below the child's number, so index 0 holds Num1 and index 8 holds
        // Num9.
        for (int i = 0; i < 9; i++) numList.Add(Ui("Num" + (i + 1), nums, false));
        var aggro = Prefab("AggroEffect");
        Add<AggroEffect>(aggro, "attackEffect", Go("Attack", aggro), "defenseEffect", Go("Defense", aggro));
        var plugsL = new List<GameObject>();
        var plugsR = new List<GameObject>();
        // The left and right lists are filled in step, with PlugLeft0 to PlugLeft8 and PlugRight0
        // to PlugRight8, so index i in one list matches index i in the other.
        for (int i = 0; i < 9; i++) { plugsL.Add(Prefab("PlugLeft" + i)); plugsR.Add(Prefab("PlugRight" + i)); }
        var fx = Go("Effects", u);
        var woundsMarker = Ui("WoundsMarker", ui, false);

        // The unit's effect children are grouped under Effects, its UI images under UnitCanvas,
        // and every mesh variant is passed in, all through one name/value argument list.
        var unit = Add<Unit>(u, "unitLinkRayObj", linkObj, "chargingParticules", Go("ChargingParticles", fx, false),
            "agressiveEffect", Go("Aggressive", fx, false), "shootEffect", Go("Shoot", fx, false), "hurtEffect", Go("Hurt", fx, false),
            "damagedEffect", Go("Damaged", fx, false), "shieldEffect", Go("Shield", fx, false), "convertEffect", Go("Convert", fx, false),
            "disbandEffect", Go("Disband", fx, false), "upgradeEffect", Go("Upgrade", fx, false), "hackEffect", Go("Hack", fx, false),
            "woundsMarker", woundsMarker, "energyTrail", Go("EnergyTrail", fx).AddComponent<ParticleSystem>(),
            "mainLight", Go("Light", u).AddComponent<Light>(),
            "downTimeImage", Img("DownTime", ui), "selectImage", Img("Select", ui), "selectMarker", Go("SelectMarker", u, false),
            "overMarker", Go("OverMarker", u, false), "healthImage", Img("Health", ui), "behaviourImage", Img("Behaviour", ui),
            "aggroEffectPrefab", aggro, "aggroEffectContainer", Go("AggroContainer", u),
            "unitCapt", Mesh("MeshNode"), "unitPeon", Mesh("MeshCompanion"), "unitMob", Mesh("MeshSentry"),
            "unitSentryPrime", Mesh("MeshSentryPrime"), "unitErrand", Mesh("MeshErrand"), "unitGiantbug", Mesh("MeshGiantbug"),
            "unitDisrupter", Mesh("MeshDisrupter"), "plugMeshesLeft", plugsL, "plugMeshesRight", plugsR);
        // The link ray is built before the Unit component exists, so its thisUnit back-reference
        // can only be set once Add<Unit> has returned.
        B.Set(ray, "thisUnit", unit);
        Add<UnitInteract>(u);
        Add<UnitMovement>(u);
        Add<UnitConvert>(u);
        Add<UnitAI>(u);
        Add<UnitSpecialActions>(u);
        var audio = Go("Audio", u);
        // Each audio field receives a one-element list holding the source made under the Audio
        // child.
        Add<UnitAudio>(u, "stressed", L(Src(audio, "Stressed")), "damaged", L(Src(audio, "Damaged")), "move", L(Src(audio, "Move")));
        Add<UnitUI>(u, "numsCanvasGroup", nums, "nums", numList, "shieldsContainer", Ui("Shields", ui),
            "shieldsPointMarker", Prefab("ShieldPip"), "attackContainer", Ui("Attack", ui), "attackPointMarker", Prefab("AttackPip"));
    }

    static void MakeTile()
    {
        var t = Tile = Prefab("Tile");
        t.layer = 11;
        t.AddComponent<Collider>().radius = 0.85f;
        var mesh = Go("Mesh", t);
        var sel = Img("Selection", t);
        var reach = Img("Reachable", t);
        // The Selection image is passed three times and the Reachable image three times, so each
        // one serves as highlight, rect and image reference.
        Add<TileInteract>(t, "selectionHl", sel, "selectionRect", sel, "selectionImage", sel,
            "reachableHl", reach, "reachableRect", reach, "reachableImage", reach);
        Add<TileAudio>(t, "move", L(Src(t, "Audio")));
        // The renderer list order is Blue, White, Black. Level.Build indexes it as 0 blue, 1
        // white, 2 black and enables only the one matching the tile's type, so reordering this
        // list would show the wrong colour.
        Add<Tile>(t, "tileMeshCont", mesh, "doorPath", Go("DoorPath", t, false),
            "tileMeshRenderers", L<Renderer>(Go("Blue", mesh).AddComponent<MeshRenderer>(), Go("White", mesh).AddComponent<MeshRenderer>(),
                Go("Black", mesh).AddComponent<MeshRenderer>()));
    }

    static void MakeTeamCard()
    {
        var c = TeamCard = Prefab("TeamUnitCard", true);
        c.tag = "Button";
        var btn = c.AddComponent<Button>();
        var line = Group("SelectLine", c, 0);
        var bg = Group("Background", c, 0);
        var content = Ui("Content", c);
        var nums = Group("Nums", c);
        var numList = new List<GameObject>();
        // Every number child is named "Num"; they differ only in their text, "1" to "9", and in
        // their list position.
        for (int i = 0; i < 9; i++) numList.Add(Txt("Num", nums, "" + (i + 1), false).gameObject);
        var toggle = Ui("ToggleRange", c);
        toggle.tag = "Button";
        var on = Group("Following", toggle, 0);
        Txt("Label", on, "following");
        var off = Group("Free", toggle);
        // The plugin slots are built by Plugin inside this call, before the card they belong to
        // exists.
        var card = Add<TeamUnitCard>(c, "cardCanvasGroup", Cg(c), "selectLineCanvasGroup", line, "selectLineRectTransform", line,
            "mainBackgroundCanvasGroup", bg, "contentRectTransform", content, "unitName", Tmp("UnitName", c),
            "rangeText", Tmp("RangeText", content), "rangePictFrame", Img("RangeFrame", content),
            "plugin1Frame", Img("Plugin1Frame", content), "plugin1Background", Img("Plugin1Bg", content), "plugin1Text", Tmp("Plugin1Text", content),
            "plugin2Frame", Img("Plugin2Frame", content), "plugin2Background", Img("Plugin2Bg", content), "plugin2Text", Tmp("Plugin2Text", content),
            "numsCanvasGroup", nums, "nums", numList, "lifeContainer", Ui("Life", content), "lifePointMarker", LifeMarker,
            "shieldsContainer", Ui("Shields", content), "shieldsPointMarker", ShieldMarker,
            "toggleRange", toggle, "toggleRangeOn", on, "toggleRangeOff", off,
            "plugin1", Plugin("Plugin1", c), "plugin2", Plugin("Plugin2", c));
        // The whole card's button is wired to the card's "PointerClick" handler, and a second
        // Button, added to the range toggle, to "ToggleRange".
        On(btn, card, "PointerClick", null);
        On(toggle.AddComponent<Button>(), card, "ToggleRange", null);
        // This closes the loop: each slot's UITeamUnitCardPlugin gets the finished card, which
        // Plugin could not give it because the card did not exist yet.
        foreach (var p in new[] { card.plugin1, card.plugin2 }) B.Set(p.GetComponent<UITeamUnitCardPlugin>(), "card", card);
    }

    /// <summary>
    /// Plugin builds one team-card slot: an active label and background, plus an AddPlugin button
    /// whose BlinkAlert drives the button's own canvas group. It returns the slot object.
    /// </summary>
    static GameObject Plugin(string name, GameObject parent)
    {
        var p = Ui(name, parent);
        var add = Ui("AddPlugin", p, false);
        add.tag = "Button";
        Txt("Label", add, "+ plugin");
        Add<BlinkAlert>(add, "canvasGroup", Cg(add));
        var plug = Add<UITeamUnitCardPlugin>(p, "activeLabel", Tmp("Label", p, "", false), "activeBg", Ui("ActiveBg", p, false), "addButton", add);
        On(add.AddComponent<Button>(), plug, "AddPlugin", null);
        return p;
    }

    static void MakeStatsGroup()
    {
        var s = StatsGroup = Prefab("UnitStats", true);
        var stats = new List<object>();
        // Each stat string serves both as the child's name and as the field name in the pair later
        // handed to UIUnitStatsGp. The Bar image sits under the stat's text.
        foreach (string n in new[] { "structure", "hits", "mouvement_dist", "mouvement_strength", "view", "gather", "movetile_dist",
                     "movetile_strength", "convert_dist", "convert_strength", "defense_strength", "heal_dist", "heal_strength",
                     "tech_dist", "tech_strength", "hack_dist", "hack_strength" })
        {
            var t = Txt(n, s);
            Img("Bar", t.gameObject);
            stats.Add(n);
            stats.Add(t.gameObject);
        }
        // The argument list is built as unitName, then plug1/plug1Empty and plug2/plug2Empty, then
        // the seventeen stat pairs, and is passed to Add in one call.
        var fields = new List<object> { "unitName", Txt("UnitName", s) };
        for (int i = 1; i <= 2; i++)
        {
            var plug = Ui("Plug" + i, s);
            var del = Ui("Del", plug);
            var confirm = Ui("Confirm", plug, false);
            // slotIndex is i - 1, so the two slots are 0 and 1. The same index goes to the slot's
            // UIPluginToAssignCont below, tying each list to its slot.
            var item = Add<UIPluginItem>(plug, "delBtn", del, "comfirmDelBtn", confirm, "label", Txt("Label", plug), "slotIndex", i - 1);
            // Three remove buttons (Del, Confirm, and Abort nested under Confirm) all point at the
            // same UIPluginItem and are told apart only by the bntType string.
            Add<UIPluginItemRemoveBtn>(del, "bntType", "Del", "pluginItem", item);
            Txt("Label", del, "remove");
            Add<UIPluginItemRemoveBtn>(confirm, "bntType", "Confirm", "pluginItem", item);
            Txt("Label", confirm, "confirm");
            var abort = Ui("Abort", confirm);
            Add<UIPluginItemRemoveBtn>(abort, "bntType", "Abord", "pluginItem", item);
            Txt("Label", abort, "cancel");
            var empty = Ui("Plug" + i + "Empty", s);
            Txt("Label", empty, "add plugin");
            var list = Ui("List", empty, false);
            // The assign list uses the PluginToAssign prefab that Make built before calling this
            // method.
            Add<UIPluginToAssignCont>(list, "pluginToAssignPrefab", PluginToAssign, "slotIndex", i - 1);
            Add<UIPluginPlaceHolder>(empty, "ico", Img("Ico", empty), "listCont", list);
            fields.AddRange(new object[] { "plug" + i, plug, "plug" + i + "Empty", empty });
        }
        fields.AddRange(stats);
        Add<UIUnitStatsGp>(s, fields.ToArray());
    }
}
