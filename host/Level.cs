// Level files: every scene whose name starts with "level" is built from host/levels/<name>.txt (or the folder
// given with --levels). The format, one entry a line, '#' starts a comment:
//
//   map                       the tiles; one line per row, the first line the top row and the last line row 0;
//   k0 b2 w1 . ...            one token per column from column 0: b blue, w white, k black, then the height in
//   end                       steps (0.5 world units each); '.' leaves the cell empty. Odd columns sit half a row up
//                             (the hex layout MapManager.MapSetup probes: 1.5 apart in x, 1.8 in z).
//   unit ID TYPE FACTION C R [patrol=C,R;C,R] [wounds=N] [plugins=TYPE,TYPE] [nobase]
//                             a unit placed in the level (Unit.UnitType, Unit.UnitFaction names)
//   item ID TYPE C R [options] an item (ItemDatas.ItemType names), with per type:
//                             portal: to=LEVEL [requires=LABEL,LABEL] [last] [end]   (ids are "portal_" + map portal name)
//                             key: door=ID       blueprint: bp=TYPE [target=node|companion]   ressource: amount=N
//                             coreslot: element=LABEL   energypath/entropypath: source=ID path=N [end tower=ID]
//                             any item: [visible] [blocking] [npcforbidden]
//   tower ID energy|entropy C R portal=ID paths=N   a path tower (outside ItemsCont) that opens the portal ID
//   spawn C R [from=LEVEL]    a spawn point; the first one is where a new game starts
//   trigger C R [title] [repeat] LABEL...   an event trigger: a TriggerManager label, or with "title" an area title
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using static B;

public static class Level
{
    public class Entry
    {
        public string Kind, Id, Type, Faction, Label = "";
        public int C, R;
        public Dictionary<string, string> Opts = new Dictionary<string, string>();
        public string Get(string k) => Opts.TryGetValue(k, out var v) ? v : null;
        public bool Has(string k) => Opts.ContainsKey(k);
    }

    public class Data
    {
        public string Name;
        public List<(int c, int r, char type, int h)> Tiles = new List<(int, int, char, int)>();
        public List<Entry> Entries = new List<Entry>();
        public IEnumerable<Entry> Items => Entries.Where(e => e.Kind == "item");
    }

    public static Data Parse(string path)
    {
        var d = new Data { Name = Path.GetFileNameWithoutExtension(path) };
        var rows = new List<string[]>();
        bool inMap = false;
        foreach (var raw in File.ReadAllLines(path))
        {
            string line = raw.Split('#')[0].Trim();
            if (line == "") continue;
            string[] t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (inMap) { if (line == "end") inMap = false; else rows.Add(t); continue; }
            if (line == "map") { inMap = true; continue; }
            var e = new Entry { Kind = t[0] };
            int i = 1;
            if (e.Kind == "unit" || e.Kind == "item" || e.Kind == "tower") { e.Id = t[i++]; e.Type = t[i++]; }
            if (e.Kind == "unit") e.Faction = t[i++];
            e.C = int.Parse(t[i++]);
            e.R = int.Parse(t[i++]);
            var label = new List<string>();
            for (; i < t.Length; i++)
            {
                int eq = t[i].IndexOf('=');
                if (e.Kind == "trigger" && (label.Count > 0 || t[i] != "title" && t[i] != "repeat")) label.Add(t[i]);
                else if (eq > 0) e.Opts[t[i].Substring(0, eq).ToLowerInvariant()] = t[i].Substring(eq + 1);
                else e.Opts[t[i].ToLowerInvariant()] = "";
            }
            e.Label = string.Join(" ", label);
            d.Entries.Add(e);
        }
        for (int r = 0; r < rows.Count; r++)
            for (int c = 0; c < rows[r].Length; c++)
                if (rows[r][c] != ".")
                    d.Tiles.Add((c, rows.Count - 1 - r, rows[r][c][0], int.Parse(rows[r][c].Substring(1))));
        return d;
    }

    static (int c, int r) Cell(string s)
    {
        var p = s.Split(',');
        return (int.Parse(p[0]), int.Parse(p[1]));
    }

    /// <summary>Builds the level scene: the containers GameManager and MapManager look up, filled from the file.</summary>
    public static void Build(Data d)
    {
        var heights = d.Tiles.ToDictionary(t => (t.c, t.r), t => t.h);
        Vector3 At(int c, int r) => HostGame.TilePos(c, r, heights.TryGetValue((c, r), out int h) ? h : 0);

        var tilesCont = Go("TilesCont");
        var tiles = new Dictionary<(int, int), Tile>();
        foreach (var (c, r, type, h) in d.Tiles)
        {
            var g = UnityEngine.Object.Instantiate(Prefabs.Tile, HostGame.TilePos(c, r, h), Quaternion.identity, tilesCont.transform);
            g.name = "Tile_" + c + "_" + r;
            var tile = g.GetComponent<Tile>();
            var kind = type == 'k' ? Tile.TileType.BLACK : type == 'w' ? Tile.TileType.WHITE : Tile.TileType.BLUE;
            tile.tileDatas.tileId = g.name;
            tile.tileDatas.tileType = kind;
            tile.movetileStrength = kind == Tile.TileType.BLACK ? 100 : kind == Tile.TileType.WHITE ? 10 : 1;
            tile.blocking = kind == Tile.TileType.BLACK;
            var meshes = (List<Renderer>)Get(tile, "tileMeshRenderers");
            for (int i = 0; i < 3; i++) meshes[i].enabled = i == (kind == Tile.TileType.BLUE ? 0 : kind == Tile.TileType.WHITE ? 1 : 2);
            tiles[(c, r)] = tile;
        }

        var unitsCont = Go("UnitsCont");
        foreach (var e in d.Entries.Where(e => e.Kind == "unit"))
        {
            var g = UnityEngine.Object.Instantiate(Prefabs.Unit, At(e.C, e.R), Quaternion.identity, unitsCont.transform);
            g.name = e.Id;
            // a placeholder: it only hands its data over to SaveManager when the level loads
            g.GetComponent<UnitAI>().enabled = false;
            var ud = g.GetComponent<Unit>().unitDatas;
            ud.unitId = e.Id;
            ud.unitType = Enum.Parse<Unit.UnitType>(e.Type, true);
            ud.unitFaction = Enum.Parse<Unit.UnitFaction>(e.Faction, true);
            ud.TileRef = tiles[(e.C, e.R)];
            ud.useBaseTile = !e.Has("nobase");
            if (e.Has("wounds")) ud.wounds = float.Parse(e.Get("wounds"));
            if (e.Has("patrol")) ud.attractionTiles = e.Get("patrol").Split(';').Select(s => tiles[Cell(s)]).ToList();
            if (e.Has("plugins"))
                ud.pluginsActive = e.Get("plugins").Split(',').Select(s => Enum.Parse<ItemBlueprint.BlueprintType>(s, true)).ToArray();
        }

        var itemsCont = Go("ItemsCont");
        var items = new Dictionary<string, GameObject>();
        var towers = new Dictionary<string, GameObject>();
        foreach (var e in d.Entries.Where(e => e.Kind == "item"))
        {
            var g = Go(e.Id, itemsCont);
            g.transform.position = At(e.C, e.R);
            items[e.Id] = g;
            var type = Enum.Parse<ItemDatas.ItemType>(e.Type, true);
            var item = Add<Item>(g, "isAlwaysVisible", e.Has("visible"), "blocking", type == ItemDatas.ItemType.door || e.Has("blocking"),
                "npcForbidden", e.Has("npcforbidden"));
            item.itemDatas.itemId = e.Id;
            item.itemDatas.itemType = type;
            switch (type)
            {
                case ItemDatas.ItemType.portal:
                    Add<ItemPortal>(g, "toLevel", e.Get("to") ?? "", "isLastPortal", e.Has("last"), "isEndOfGame", e.Has("end"),
                        "requiredLabels", (e.Get("requires") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList());
                    break;
                case ItemDatas.ItemType.key: Add<ItemKey>(g); break;
                case ItemDatas.ItemType.door: Add<ItemDoor>(g); break;
                case ItemDatas.ItemType.blueprint:
                    var bp = Enum.Parse<ItemBlueprint.BlueprintType>(e.Get("bp"), true);
                    bool node = bp == ItemBlueprint.BlueprintType.convert || bp == ItemBlueprint.BlueprintType.movetile || e.Get("bp").EndsWith("_cap");
                    Add<ItemBlueprint>(g, "blueprintType", bp, "blueprintTarget", e.Get("target") ?? (node ? "node" : "companion"));
                    break;
                case ItemDatas.ItemType.ressource: Add<ItemRessources>(g, "energyAmount", float.Parse(e.Get("amount") ?? "20")); break;
                case ItemDatas.ItemType.energyTrap:
                    Add<ItemEnergyTrap>(g, "chargingSound", Src(g, "Charging"), "collectingParticles", Go("Particles", g, false));
                    break;
                case ItemDatas.ItemType.transmutationPortal: Add<ItemTransmutationPortal>(g); break;
                case ItemDatas.ItemType.coreslot: Add<ItemCoreSlot>(g, "elementLabel", e.Get("element")); break;
                case ItemDatas.ItemType.cell: Add<ItemCell>(g); break;
                case ItemDatas.ItemType.respawnTerminal: Add<ItemRespawnTerminal>(g); break;
                case ItemDatas.ItemType.energysource: Add<ItemEnergySource>(g); break;
                case ItemDatas.ItemType.entropysource: Add<ItemEntropySource>(g); break;
                case ItemDatas.ItemType.memoryPath: Add<ItemMemoryPath>(g); break;
                case ItemDatas.ItemType.energypath:
                case ItemDatas.ItemType.entropypath:
                    var arm = Go("Arm", g);
                    arm.AddComponent<Animator>();
                    if (type == ItemDatas.ItemType.energypath)
                        Add<ItemEnergyPath>(g, "pathId", int.Parse(e.Get("path") ?? "0"), "armsList", L(arm.transform), "isEndofPath", e.Has("end"));
                    else
                        Add<ItemEntropyPath>(g, "pathId", int.Parse(e.Get("path") ?? "0"), "armsList", L(arm.transform), "isEndofPath", e.Has("end"));
                    break;
            }
        }

        foreach (var e in d.Entries.Where(e => e.Kind == "tower"))
        {
            var g = Go(e.Id);
            g.transform.position = At(e.C, e.R);
            towers[e.Id] = g;
            int n = int.Parse(e.Get("paths") ?? "1");
            var lights = Enumerable.Range(0, n).Select(i => Go("PathLight" + i, g, false)).ToList();
            var pict = Group("ElementPict", g, 0);
            var fields = new object[] { "pathLight", lights, "pathActive", Enumerable.Repeat(false, n).ToList(), "topLight", Go("TopLight", g, false),
                "rotatingLightOff", Go("RotatingLightOff", g), "rotatingLightOn", Go("RotatingLightOn", g, false),
                "elementPictCanvasGroup", pict, "elementPictRectTransform", pict, "vCam", Add<CinemachineVirtualCamera>(Go("VCam", g), "Priority", 0),
                "vCamTarget", Go("VCamTarget", g), "exitPortal", items[e.Get("portal")] };
            if (e.Type == "entropy") Add<ItemEntropyTower>(g, fields); else Add<ItemEnergyTower>(g, fields);
        }

        // references between items, now that they all exist
        foreach (var e in d.Entries.Where(e => e.Kind == "item"))
        {
            var g = items[e.Id];
            if (e.Has("door")) g.GetComponent<ItemKey>().door = items[e.Get("door")].GetComponent<ItemDoor>();
            var ep = g.GetComponent<ItemEnergyPath>();
            if (ep != null) { ep.pathSource = items[e.Get("source")]; if (e.Has("tower")) ep.energyTower = towers[e.Get("tower")].GetComponent<ItemEnergyTower>(); }
            var xp = g.GetComponent<ItemEntropyPath>();
            if (xp != null) { xp.pathSource = items[e.Get("source")]; if (e.Has("tower")) xp.entropyTower = towers[e.Get("tower")].GetComponent<ItemEntropyTower>(); }
        }

        var triggers = Go("TriggerCont");
        foreach (var e in d.Entries.Where(e => e.Kind == "trigger"))
        {
            var g = Go("Trigger " + e.Label, triggers);
            g.transform.position = At(e.C, e.R);
            Add<EventTrigger>(g, "isUnique", !e.Has("repeat"), "isBoardTitle", e.Has("title"), "eventLabel", e.Label);
            var col = g.AddComponent<Collider>();
            col.isTrigger = true;
        }

        var spawns = Go("SpawnCont");
        foreach (var e in d.Entries.Where(e => e.Kind == "spawn"))
        {
            var g = Go("Spawn", spawns);
            g.transform.position = At(e.C, e.R);
            Add<SpawnPoint>(g, "fromLevelID", e.Get("from") ?? "");
        }
        Go("FxCont");
        Go("WarpZone");
    }
}
