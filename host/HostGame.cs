// The start: boots the first scene, runs frames and plays typed commands as a user's input.
// Commands: wait SECONDS | click NAME | type TEXT | key K | hold K|lmb SECONDS [show] | slider NAME VALUE | hover C R
//           | act C R [ACTION] | orbit DX DY | show | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Drives the engine from text commands. Execute turns each line into input or frames, Find locates
/// UI objects the way a user names them, and Show prints what is visible on screen and in the game
/// state.
/// </summary>
public static class HostGame
{
    /// <summary>
    /// One tick is a thirtieth of a second, so "wait 2" runs 60 ticks.
    /// </summary>
    public const float Frame = 1f / 30f;
    /// <summary>
    /// Set in Start, then read by the scene resolver and by GameMasterScene.Build when it lists the
    /// level files.
    /// </summary>
    public static string LevelsDir;

    /// <summary>Resets the engine, registers the scene builders, boots the first scene and runs two frames.</summary>
    public static void Start(string levelsDir = null)
    {
        // Order matters: the engine is reset before prefabs are made and scenes registered, and
        // every scene builder is in place before Boot loads "root".
        EngineHost.Reset();
        LevelsDir = levelsDir ?? Path.Combine(AppContext.BaseDirectory, "levels");
        Prefabs.Make();
        EngineHost.RegisterScene("root", Scenes.Root);
        EngineHost.RegisterScene("landing", Scenes.Landing);
        EngineHost.RegisterScene("gameover", Scenes.GameOver);
        EngineHost.RegisterScene("gameended", Scenes.GameEnded);
        EngineHost.RegisterScene("GameMaster", GameMasterScene.Build);
        // A scene name that starts with "level" and has a file resolves to a builder that parses
        // the file when it is invoked. For example, "level3" reads LevelsDir/level3.txt. Other
        // names give null.
        EngineHost.SceneResolver = name =>
        {
            string path = Path.Combine(LevelsDir, name + ".txt");
            return name.StartsWith("level") && File.Exists(path) ? () => Level.Build(Level.Parse(path)) : null;
        };
        EngineHost.SetMousePosition(new Vector2(10, 10));
        EngineHost.Boot("root");
        // Two ticks let the booted scene run its first frames before any command.
        Run(2);
    }

    public static void Run(int frames)
    {
        // Each tick advances time by Frame. The loop stops early once a quit is requested.
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++) EngineHost.Tick(Frame);
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same in every locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public static string Execute(string commandLine)
    {
        // Blank lines and lines starting with "#" do nothing, so command scripts can carry notes.
        string line = commandLine.Trim();
        if (line == "" || line.StartsWith("#")) return "";
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // rest keeps everything after the command word, inner spaces included. "click exit to
        // title" looks for "exit to title".
        string rest = line.Substring(a[0].Length).Trim();
        try
        {
            switch (a[0])
            {
                // Seconds become ticks rounded, with at least one: "wait 0.5" gives 15 ticks and
                // "wait 0" gives 1.
                case "wait": Run(Math.Max(1, (int)Math.Round(F(a[1]) * 30))); return "";
                case "click":
                    {
                        // Only objects with a button or a pointer-click handler are candidates.
                        // One tick after the click lets its handlers run.
                        var g = Find(rest, Clickable);
                        if (g == null) return "no " + rest + " to click\n";
                        EngineHost.Click(g);
                        Run(1);
                        return "";
                    }
                case "type":
                    {
                        // The last focused, reachable input field takes the text. Enter is then
                        // pressed as a full key press.
                        var field = EngineHost.AllObjects.Select(g => g.GetComponent<InputField>())
                            .LastOrDefault(f => f != null && f.isFocused && Reachable(f.gameObject));
                        if (field == null) return "no input field\n";
                        field.text = rest;
                        Press(Key.Enter);
                        return "";
                    }
                case "key": Press(ParseKey(a[1])); return "";
                case "hold":
                    {
                        // "hold lmb SECONDS" holds the left button where the pointer is; a last word "show" shows before release
                        bool mouse = a[1] == "lmb";
                        // Key.None stands for "no key" when the mouse is held.
                        Key k = mouse ? Key.None : ParseKey(a[1]);
                        if (mouse) EngineHost.SetMouseButton(0, true); else Down(k);
                        Run(Math.Max(1, (int)Math.Round(F(a[2]) * 30)));
                        // A closing "show" prints the screen while the key or button is still
                        // down, for example with the action ring open.
                        string shown = a.Length > 3 && a[3] == "show" ? Show() : "";
                        if (mouse) EngineHost.SetMouseButton(0, false); else EngineHost.SetKey(k, false);
                        // One tick after release lets the release be seen.
                        Run(1);
                        return shown;
                    }
                case "slider":
                    {
                        // Only the second word is the slider's name, and the third its value.
                        var g = Find(a[1], x => x.GetComponent<Slider>() != null);
                        if (g == null) return "no slider " + a[1] + "\n";
                        g.GetComponent<Slider>().value = F(a[2]);
                        Run(1);
                        return "";
                    }
                // Non-numeric cells throw FormatException and are reported as a bad command.
                case "hover": Hover(int.Parse(a[1]), int.Parse(a[2])); return "";
                case "act": return Act(int.Parse(a[1]), int.Parse(a[2]), a.Length > 3 ? a[3] : null);
                case "orbit":
                    {
                        // The right button goes down in one tick and the pointer moves by DX, DY
                        // in the next, so the press is seen before the drag.
                        Vector2 p = Mouse.current.position.ReadValue();
                        EngineHost.SetMouseButton(1, true);
                        Run(1);
                        EngineHost.SetMousePosition(p + new Vector2(F(a[1]), F(a[2])));
                        Run(1);
                        EngineHost.SetMouseButton(1, false);
                        Run(1);
                        return "";
                    }
                case "show": return Show();
                case "quit": Application.Quit(); return "";
                default: return "unknown command: " + a[0] + "\n";
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return "bad command: " + line + " (" + e.Message + ")\n";
        }
        catch (Exception e)
        {
            // a script's exception in a click or a key binding is logged, as the engine logs it, and play goes on
            Console.Error.WriteLine("Exception: " + e);
            // Play goes on with no output.
            return "";
        }
    }

    // ---- keys, as the scenes bind them ----
    static Key ParseKey(string k)
    {
        // A single digit maps to a digit key, so "3" is Key.Digit3. The aliases follow, then a
        // case-insensitive enum name such as "tab" or "space".
        if (k.Length == 1 && char.IsDigit(k[0])) return Enum.Parse<Key>("Digit" + k);
        switch (k.ToLowerInvariant())
        {
            case "left": return Key.LeftArrow;
            case "right": return Key.RightArrow;
            case "up": return Key.UpArrow;
            case "down": return Key.DownArrow;
            case "return": return Key.Enter;
            case "esc": return Key.Escape;
        }
        return Enum.TryParse(k, true, out Key key) ? key : throw new FormatException("unknown key " + k);
    }

    static void Down(Key k)
    {
        // The key state is set first, then the bound call is made directly. "key 1" selects unit
        // index 0 and "key 9" index 8. Digit0 has no binding here.
        EngineHost.SetKey(k, true);
        // The scenes bind Tab, the digits and Space to these calls.
        if (k == Key.Tab && GameManager.Gm) GameManager.Gm.SelectNextUnit();
        else if (k >= Key.Digit1 && k <= Key.Digit9 && GameManager.Gm) GameManager.Gm.SelectUnitByNum(k - Key.Digit1);
        else if (k == Key.Space && DialogboxManager.Dm) DialogboxManager.Dm.ClickPrompt();
    }

    /// <summary>
    /// A press is down, one tick, up, one tick, so both edges fall in separate frames.
    /// </summary>
    static void Press(Key k)
    {
        Down(k);
        Run(1);
        EngineHost.SetKey(k, false);
        Run(1);
    }

    // ---- pointer over the map ----
    /// <summary>World position of the tile at column c, row r (odd columns sit half a row up).</summary>
    public static Vector3 TilePos(int c, int r, float h = 0) =>
        new Vector3((c - 8) * 1.5f, h * 0.5f, (r - 5) * 1.8f + (c % 2 != 0 ? 0.9f : 0f));

    /// <summary>
    /// Inverts TilePos without the height. For (9, 5), TilePos gives x 1.5 and z 0.9; here c is
    /// round(1) + 8 = 9 and r is round((0.9 - 0.9) / 1.8) + 5 = 5. Rounding snaps nearby points to
    /// the same cell.
    /// </summary>
    public static (int c, int r) TileCell(Vector3 p)
    {
        int c = Mathf.RoundToInt(p.x / 1.5f) + 8;
        return (c, Mathf.RoundToInt((p.z - (c % 2 != 0 ? 0.9f : 0f)) / 1.8f) + 5);
    }

    static void Hover(int c, int r)
    {
        // The tile's base at height 0 is projected through the main camera. Two ticks let the
        // pointer position register.
        Vector3 s = UnityEngine.Camera.main.WorldToScreenPoint(TilePos(c, r));
        EngineHost.SetMousePosition(new Vector2(s.x, s.y));
        Run(2);
    }

    static string Act(int c, int r, string action)
    {
        // After hovering, the left button goes down and one tick passes before the ring's buttons
        // are looked for.
        Hover(c, r);
        EngineHost.SetMouseButton(0, true);
        Run(1);
        if (action != null)
        {
            // The ring is reached through the canvas manager's overActionMenu. Its private
            // "buttonsCont" is read through B.Get.
            var menu = CanvasManager.Can ? CanvasManager.Can.overActionMenu : null;
            Transform btn = null;
            if (menu != null)
                foreach (Transform t in (Transform)B.Get(menu, "buttonsCont"))
                    if (string.Equals(t.name, action, StringComparison.OrdinalIgnoreCase)) btn = t;
            // A missing button or one in the INACTIVE zoom state counts as not offered.
            if (btn == null || btn.GetComponent<OverActionButton>().zoomState == OverActionButton.ZoomState.INACTIVE)
            {
                // drag down into the ring's abort zone, so that nothing is done
                EngineHost.SetMousePosition(Mouse.current.position.ReadValue() + new Vector2(0, -300));
                Run(2);
                EngineHost.SetMouseButton(0, false);
                Run(2);
                return "no " + action + " on " + c + " " + r + "\n";
            }
            // The button's transform position is used as the screen point to release over.
            EngineHost.SetMousePosition(btn.position);
            Run(2);
        }
        // With no action given, the press and release make a plain click on the tile.
        EngineHost.SetMouseButton(0, false);
        Run(2);
        return "";
    }

    // ---- finding UI objects as a user names them ----
    /// <summary>Active, no canvas group above it stops the pointer, and none disables it if it is a button or a field.</summary>
    static bool Reachable(GameObject g)
    {
        // The object and all its ancestors are checked. A group that stops raycasts hides
        // everything under it. A group that is not interactable hides only buttons, fields and
        // other Selectables.
        if (!g.activeInHierarchy) return false;
        bool selectable = g.GetComponent<Selectable>() != null;
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            var cg = t.GetComponent<CanvasGroup>();
            if (cg != null && (!cg.blocksRaycasts || selectable && !cg.interactable)) return false;
        }
        return true;
    }

    /// <summary>
    /// Either a Button or any component that handles pointer clicks counts.
    /// </summary>
    static bool Clickable(GameObject g) =>
        g.GetComponent<Button>() != null || g.GetComponent<IPointerClickHandler>() != null;

    /// <summary>
    /// Depth first: the object's Text, then its TMP text, then its children. Inactive subtrees give
    /// nothing.
    /// </summary>
    static IEnumerable<string> Labels(GameObject g)
    {
        if (!g.activeInHierarchy) yield break;
        var t = g.GetComponent<Text>();
        if (t != null) yield return t.text;
        var m = g.GetComponent<TextMeshProUGUI>();
        if (m != null) yield return m.text;
        foreach (Transform c in g.transform)
            foreach (var s in Labels(c.gameObject)) yield return s;
    }

    static bool Named(GameObject g, string n) => string.Equals(g.name, n, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Shown text is trimmed and trailing underscores removed, so "restart_ " still names
    /// "restart".
    /// </summary>
    static bool Names(GameObject g, string n) =>
        Named(g, n) || Labels(g).Any(s => string.Equals(s.Trim().TrimEnd('_').Trim(), n, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// NAME is an object's name or the text it shows; "A/NAME" takes the one inside whatever names A. The topmost
    /// (last made) of the reachable matches wins, as the pointer would hit it.
    /// </summary>
    static GameObject Find(string spec, Func<GameObject, bool> kind)
    {
        // A scope like "A/B/NAME" splits into parts, and the last part is the target.
        string[] parts = spec.Split('/');
        var all = EngineHost.AllObjects.Where(g => kind(g) && Reachable(g)).ToList();
        var found = all.Where(g => Named(g, parts[^1])).ToList();
        // Text matches are used only when no reachable candidate has the exact object name.
        if (found.Count == 0) found = all.Where(g => Names(g, parts[^1])).ToList();
        // Scopes are applied right to left, each narrowing the remaining matches. For
        // "MenuPanel/back", if PrefsBack (parent MenuPanel, distance 1) and MenuBack (distance 2,
        // via MainMenu) were both reachable, PrefsBack would win.
        for (int i = parts.Length - 2; i >= 0 && found.Count > 0; i--)
        {
            // the closest ancestor that names the scope decides
            int Up(GameObject g)
            {
                // The parent is distance 1. int.MaxValue means no ancestor names the scope.
                int n = 1;
                for (Transform t = g.transform.parent; t != null; t = t.parent, n++)
                    if (Names(t.gameObject, parts[i])) return n;
                return int.MaxValue;
            }
            int best = found.Min(Up);
            // If no match has the scope among its ancestors, nothing is found.
            found = best == int.MaxValue ? new List<GameObject>() : found.Where(g => Up(g) == best).ToList();
        }
        // The last remaining match in AllObjects order is returned.
        return found.LastOrDefault();
    }

    // ---- show ----
    static bool Seen(GameObject g)
    {
        // Unlike Reachable, this tests visibility: any group below alpha 0.05 or any disabled
        // Canvas above hides the object.
        if (!g.activeInHierarchy) return false;
        for (Transform t = g.transform; t != null; t = t.parent)
        {
            var cg = t.GetComponent<CanvasGroup>();
            if (cg != null && cg.alpha < 0.05f) return false;
            var cv = t.GetComponent<Canvas>();
            if (cv != null && !cv.enabled) return false;
        }
        return true;
    }

    /// <summary>
    /// Multi-line text is printed on one line, with " / " where the line breaks were.
    /// </summary>
    static string Flat(string s) => s.Replace("\r", "").Replace("\n", " / ").Trim();

    public static string Show()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scenes: " + string.Join(", ", EngineHost.LoadedScenes));
        // Sensitivities are printed only while a RootManager exists.
        sb.AppendLine("screen " + Screen.width + "x" + Screen.height + (RootManager.Rm
            ? string.Format(CultureInfo.InvariantCulture, "  sensitivity mouse {0} pad {1} keyboard {2}",
                RootManager.Rm.MouseSensitivity, RootManager.Rm.PadSensitivity, RootManager.Rm.KeyboardSensitivity) : ""));
        sb.AppendLine("ui:");
        foreach (var g in EngineHost.AllObjects)
        {
            var gr = g.GetComponent<Graphic>();
            // Images pass this filter but have no text, so only visible Text and TMP lines are
            // printed.
            if (gr == null || !gr.enabled || gr.color.a < 0.05f || !Seen(g)) continue;
            string text = (gr as Text)?.text ?? (gr as TextMeshProUGUI)?.text;
            // a bare "Label" is named after what it labels
            string name = g.name == "Label" && g.transform.parent != null ? g.transform.parent.name : g.name;
            if (!string.IsNullOrWhiteSpace(text)) sb.AppendLine("  " + name + ": " + Flat(text));
        }
        foreach (var g in EngineHost.AllObjects)
        {
            var s = g.GetComponent<Slider>();
            if (s != null && Seen(g)) sb.AppendLine("  slider " + g.name + " = " + s.value.ToString(CultureInfo.InvariantCulture));
            var card = g.GetComponent<ScanCard>();
            // Scan cards are listed only while displayed. They show the item id or the unit id,
            // depending on the card type.
            if (card != null && Seen(g) && card.isDisplayed)
                sb.AppendLine("  scan card " + (card.cardType == ScanCard.CardType.Item ? card.item?.itemDatas.itemId : card.unit?.unitDatas.unitId)
                              + " status " + card.scanStatus + (card.isSelected ? " (over)" : ""));
        }
        // Portal states are read from the colours of the map panel's portal images, for levels
        // that are seen.
        if (UIMapManager.UiMap && Seen(UIMapManager.UiMap.mapBoard))
            foreach (var lvl in UIMapManager.UiMap.mapBoard.GetComponentsInTree<MapLevel>())
                if (Seen(lvl.gameObject))
                    foreach (var p in lvl.portals)
                        sb.AppendLine("  map portal " + lvl.name + " " + p.name + ": " + PortalState(p.GetComponent<Image>().color));
        // The map is printed only once tiles and the item list exist, sorted by column, then by
        // row.
        if (MapManager.Map && MapManager.Map.mapTiles != null && MapManager.Map.mapTiles.Count > 0 && GameManager.Gm && GameManager.Gm.itemList != null)
        {
            sb.AppendLine("map: (column row height type view | unit | item)");
            foreach (var t in MapManager.Map.mapTiles.Where(t => t).OrderBy(t => TileCell(t.desiredPosition).c).ThenBy(t => TileCell(t.desiredPosition).r))
            {
                var (c, r) = TileCell(t.desiredPosition);
                // Height is the tile's Y divided by the map's tile step, rounded. The view is
                // "seen" or "fog".
                var line = new StringBuilder($"  {c} {r} h{Mathf.RoundToInt(t.tileDatas.Y / MapManager.Map.tileStep)} {t.tileDatas.tileType.ToString().ToLowerInvariant()} {(t.isDisplayed ? "seen" : "fog")}");
                // The unit part needs the unit id to be found in the global unit list. "following"
                // appears only for companions.
                if (t.UnitId != null && UnitsManager.Um.unitListGlobal.TryGetValue(t.UnitId, out Unit u) && u)
                    line.Append($" | unit {u.unitDatas.unitId} {u.unitDatas.unitType} {u.unitDatas.unitFaction} wounds {u.Wounds}"
                                + (u.unitDatas.isFrozen ? " frozen" : "") + (u.unitDatas.unitType == Unit.UnitType.companion && u.StickyAi ? " following" : "")
                                + (GameManager.Gm.selectedUnit == u ? " selected" : ""));
                // Portals also print whether they are operational or closed.
                if (t.itemId != null && GameManager.Gm.itemList.TryGetValue(t.itemId, out Item it) && it)
                    line.Append($" | item {it.itemDatas.itemId} {it.itemDatas.itemType}" + (it.itemDatas.isUsed ? " used" : "")
                                + (it.itemDatas.itemType == ItemDatas.ItemType.portal ? (it.itemDatas.isOperational ? " operational" : " closed") : ""));
                sb.AppendLine(line.ToString());
            }
        }
        if (TeamManager.Tm && GameManager.Gm)
        {
            var td = TeamManager.Tm.teamDatas;
            // Plugins print as their type, with ">" and a unit id when the plugin is assigned.
            sb.AppendLine($"energy {td.energyCur}/{td.energyCap}  cells {td.cells}  companion slots {td.companionSlots}  plugins "
                          + string.Join(",", td.collectedPlugins.Select(p => p.type + (p.unitId != null ? ">" + p.unitId : ""))));
            sb.AppendLine("selected " + (GameManager.Gm.selectedUnit ? GameManager.Gm.selectedUnit.unitDatas.unitId : "none")
                          + (GameManager.Gm.gameIsPaused ? "  paused" : ""));
        }
        if (CameraManager.Cam)
        {
            // The free-look and the target position are private camera manager fields read through
            // B.Get. The target is shown as a tile cell.
            var fl = (CinemachineFreeLook)B.Get(CameraManager.Cam, "mainCamCnm");
            var target = (Vector3)B.Get(CameraManager.Cam, "desiredPosition");
            var (c, r) = TileCell(target);
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera orbit x {0:0.###} y {1:0.###}  target tile {2} {3}",
                fl.m_XAxis.Value, fl.m_YAxis.Value, c, r));
        }
        return sb.ToString();
    }

    static string PortalState(Color c) =>
        c.g > 0.85f && c.r < 0.4f ? "used" : c.r > 0.9f && c.g < 0.3f ? "not operational" : c.r > 0.8f ? "operational" : "unknown";

    /// <summary>
    /// Pre-order and including inactive children. Show filters them by Seen afterwards.
    /// </summary>
    static List<T> GetComponentsInTree<T>(this GameObject g) where T : Component
    {
        var r = new List<T>();
        var c = g.GetComponent<T>();
        if (c != null) r.Add(c);
        foreach (Transform t in g.transform) r.AddRange(t.gameObject.GetComponentsInTree<T>());
        return r;
    }
}
