/*
 * Builds the arena scene (build index 1) in code: two top-down orthographic cameras, one per side,
 * the battle managers, four arenas of which only the first is switched on, and the tutorial
 * canvas. Every top-level object is made inactive through Root and wired by reflection (Set,
 * ShareGuis, Fill), and Activate switches them all on together at the end, so nothing starts
 * half-wired. The CardManager's card list is collected from the deck slots that BuildSlots puts
 * under the main scene's Ui_Manager, so scene 0 must already be built for those cards to be found.
 */
using System;
using System.Linq;
using EpicSim3.Battle;
using EpicSim3.Battle.Ai;
using EpicSim3.Battle.SinglePlayer;
using UnityEngine;
using UnityEngine.UI;
using static Wire;

public static partial class Scenes
{
    /// <summary>
    /// Physics layer given to both placement-grid colliders in BuildArena.
    /// </summary>
    public const int GridLayer = 8;
    /// <summary>
    /// Both cameras sit 30 units above the field and 9 units to either side of its middle along z;
    /// the same vectors become each arena's per-player CameraPosition.
    /// </summary>
    public static readonly Vector3 Camera1 = new Vector3(0, 30, -9), Camera2 = new Vector3(0, 30, 9);

    // In-game deck slots on the in-game canvas: a Toggle with CardSoldier, its card image, energy marks.
    static void BuildSlots(InGameDeck_Gui d, Transform panel)
    {
        // With allowSwitchOff, the ToggleGroup keeps at most one slot selected but still lets
        // every slot be off.
        var slots = Ui("CardSlots", panel).transform;
        var group = slots.gameObject.AddComponent<ToggleGroup>(); group.allowSwitchOff = true;
        for (int i = 0; i < DeckSize; i++)
        {
            var g = Ui("CardSlot" + i, slots);
            var img = Img("CardImage", g.transform);
            var tg = g.AddComponent<Toggle>(); tg.targetGraphic = img;
            // The CardSoldier sits on the slot object itself, and the card image is a direct child
            // of that slot.
            var cs = Add<CardSoldier>(g);
            cs.EnergyBackground = Img("EnergyBackground", g.transform);
            cs.EnergyCountdown = Img("EnergyCountdown", g.transform);
            cs.EnergyHolder = Ui("EnergyHolder", g.transform);
            cs.EnergyText = Txt("EnergyText", cs.EnergyHolder.transform);
            tg.onValueChanged.AddListener(cs.Selected);
            tg.group = group;
            // CardsImages keeps slot order; Arena() goes from each image to its parent to collect
            // the CardSoldier, so the image must stay a direct child of its slot.
            d.CardsImages.Add(img);
        }
    }

    /// <summary>
    /// Sets every instance field of c whose type name ends in "_Gui" to the value of the first
    /// public Ui_Manager field of the same type; for example, a field of type InGameDeck_Gui
    /// receives ui.inGameDeck_Gui. Without a Ui_Manager instance, nothing is set.
    /// </summary>
    static void ShareGuis(Component c)
    {
        var ui = Ui_Manager.Instance;
        foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            var src = typeof(Ui_Manager).GetFields().FirstOrDefault(u => u.FieldType == f.FieldType && f.FieldType.Name.EndsWith("_Gui"));
            if (src != null && ui != null) f.SetValue(c, src.GetValue(ui));
        }
    }

    static GameObject Cam(string name, Vector3 pos, float yaw)
    {
        var g = Root(name, typeof(Camera), typeof(CameraRaycast), typeof(CameraHandler));
        g.tag = "MainCamera";
        // A pitch of 90 points the camera straight down; a yaw of 180 turns player 2's view so
        // that the side at +z is at the bottom of the screen.
        g.transform.position = pos; g.transform.eulerAngles = new Vector3(90, yaw, 0);
        var c = g.GetComponent<Camera>(); c.orthographic = true; c.orthographicSize = 20;
        // Limits handed to CameraHandler are zoom 10 to 85, x from −10 to 10 and z from −18 to 18;
        // the x and z ranges lie inside the 30 by 40 ground built in BuildArena.
        var h = g.GetComponent<CameraHandler>(); h.ZoomBounds = new[] { 10f, 85f }; h.BoundsX = new[] { -10f, 10f }; h.BoundsZ = new[] { -18f, 18f };
        return g;
    }

    // Build index 1: the arena, loaded additively beside the main scene.
    static void Arena()
    {
        Clear();
        var cam1 = Cam("CameraPlayer1", Camera1, 0);
        var cam2 = Cam("CameraPlayer2", Camera2, 180);
        var cm = Root("CameraManager", typeof(CameraManager)).GetComponent<CameraManager>();
        cm.TheMainCameraPlayer1 = cam1.GetComponent<Camera>(); cm.TheMainCameraPlayer2 = cam2.GetComponent<Camera>();

        var am = Root("ArenaManager", typeof(ArenaManager), typeof(ArmySpawner)).GetComponent<ArenaManager>();
        am.SingleArmy = am.GetComponent<ArmySpawner>();
        // Arenas is 4, so AllArenas holds Arena1 to Arena4 in index order; ArenaDecor relies on
        // that index to put its diamonds on the fourth.
        for (int i = 0; i < Arenas; i++) am.AllArenas.Add(BuildArena(i));
        Parts.ArenaDecor(am);
        // Arenas 2 to 4 are dropped from roots, so Activate never switches them on and they stay
        // inactive.
        foreach (var a in am.AllArenas.Skip(1)) roots.Remove(a.gameObject);

        var timer = Root("Timer", typeof(PhotonView), typeof(Timer)).GetComponent<Timer>();
        var sm = Root("SpawnManager", typeof(SpawnManager)).GetComponent<SpawnManager>();
        sm.CameraPlayer1 = cam1; sm.CameraPlayer2 = cam2;
        Root("EnergyManager", typeof(EnergyManager));
        var cardm = Root("CardManager", typeof(CardManager)).GetComponent<CardManager>();
        Root("MinionManager", typeof(MinionManager));
        Root("ProjectileManager", typeof(ProjectileManager));
        Root("AiManager", typeof(AiManager));
        Root("ResusltUI", typeof(ResusltUI));

        var ui = Ui_Manager.Instance;
        // Needs scene 0 already built; when it is, the manager's Cards follow slot order because
        // each slot image's parent holds the CardSoldier.
        if (ui != null)
            foreach (var img in ui.inGameDeck_Gui.CardsImages) cardm.Cards.Add(img.transform.parent.GetComponent<CardSoldier>());
        // The pools come from the lists that Prefabs.Register filled at boot.
        Prefabs.SetPools(FirstKnown<MinionManager>(), FirstKnown<ProjectileManager>());

        var spawner = am.SingleArmy;
        // Spawned troops start at the first arena's player 2 spawn point, at z = 16.
        Set(spawner, "troopSpawnPoint", am.AllArenas[0].Player2Spawners[0]);
        // The tutorial army is a direct reference, kept out of Resources where Awake reads every layout.
        Set(spawner, "TutorialXml", new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Armies", "Tutorial.xml"))));
        // Every TextAsset under Resources/Armies is handed to the spawner as an army layout.
        Set(spawner, "armyXmls", Resources.LoadAll<TextAsset>("Armies"));
        Tutorial();
        // Iterates over a copy of Known; each component gets its _Gui fields from Ui_Manager
        // before Fill runs on it.
        foreach (var c in Known.ToList()) { ShareGuis(c); Fill(c); }
        Trees.Bind(FirstKnown<AiManager>().GetComponent<NodeCanvas.Framework.GlobalBlackboard>());
        // Last step: every root still listed is switched on at once, after all the wiring above.
        Activate();
    }

    /// <summary>
    /// Reflection setter that also reaches private fields declared on base types.
    /// </summary>
    static void Set(object o, string field, object v) => Prefabs.SetField(o, field, v);

    // One arena: a field turned toward the player, the placement grid (layer 8, tag Grid) on the player's half,
    // the area marker shown during placement, and the spawn points of both sides.
    static ArenaOptions BuildArena(int i)
    {
        // For i = 0 the object is named Arena1, so names are one-based while AllArenas indices are
        // zero-based.
        var g = Root("Arena" + (i + 1), typeof(ArenaOptions));
        var a = g.GetComponent<ArenaOptions>();
        var field = Go("Field", g.transform);
        a.ArenaParent = field;
        var ground = Go("Ground", field.transform, typeof(BoxCollider));
        // A box 0.2 thick centred at y −0.1 puts its top face at y = 0, the height the spawners
        // and the area marker use.
        ground.GetComponent<BoxCollider>().size = new Vector3(30, 0.2f, 40); ground.transform.localPosition = new Vector3(0, -0.1f, 0);
        var grid = Go("Grid", field.transform, typeof(BoxCollider));
        grid.tag = "Grid"; grid.layer = GridLayer;
        // Grid is centred at z −9 with a depth of 12, so it spans z −15 to −3; Grid2 mirrors it
        // from z 3 to 15, which leaves a 6-unit strip in the middle covered by neither.
        grid.transform.localPosition = new Vector3(0, -0.1f, -9);
        grid.GetComponent<BoxCollider>().size = new Vector3(20, 0.2f, 12);
        var grid2 = Go("Grid2", field.transform, typeof(BoxCollider));
        grid2.tag = "Grid"; grid2.layer = GridLayer;
        grid2.transform.localPosition = new Vector3(0, -0.1f, 9);
        grid2.GetComponent<BoxCollider>().size = new Vector3(20, 0.2f, 12);
        a.AreaPlayer1 = Go("AreaPlayer1", field.transform, typeof(MeshRenderer));
        a.AreaPlayer1.transform.localPosition = new Vector3(0, 0, -9);
        // The marker exists from the start, but its renderer is off.
        a.AreaPlayer1.GetComponent<Renderer>().enabled = false;
        // The spawn points sit at z −16 and 16, just beyond each grid's far edge at ±15.
        a.Player1Spawners.Add(Go("Player1Spawner", field.transform).transform); a.Player1Spawners[0].localPosition = new Vector3(0, 0, -16);
        a.Player2Spawners.Add(Go("Player2Spawner", field.transform).transform); a.Player2Spawners[0].localPosition = new Vector3(0, 0, 16);
        // Both sides use the arena without moving or rotating it; only the camera position
        // differs.
        a.Player1Options = new Option { ArenaPosition = Vector3.zero, ArenaRotation = Vector3.zero, CameraPosition = Camera1 };
        a.Player2Options = new Option { ArenaPosition = Vector3.zero, ArenaRotation = Vector3.zero, CameraPosition = Camera2 };
        return a;
    }
}
