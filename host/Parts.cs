using System.Collections.Generic;
using System.Linq;
using EpicSim3;
using EpicSim3.Battle;
using My_General;
using UnityEngine;
using UnityEngine.UI;
using static Wire;

// The small components the scenes and prefabs hold: stat labels, loading tips, toggle senders,
// room-only buttons, arena decorations, a unit's team colour and Animator behaviours, effect lifetimes.
public static class Parts
{
    public static readonly string[] Tips = { "Tip: place ranged troops behind melee ones.", "Tip: energy refills over time.", "Tip: open chests to find new cards." };
    public static readonly string[] Stats = { "Nickname", "Level", "Exp", "Coin", "Gem", "Trophy", "Crown" };
    public const float TipDelay = 2f, EffectLifetime = 2f;

    static GameObject Ui(string name, Transform parent, params System.Type[] comps) => Go(name, parent, new[] { typeof(RectTransform) }.Concat(comps).ToArray());

    // Scene 0: tips on the loading screen, the profile labels in the settings panel, the settings toggles'
    // senders, the game-over continue button usable only in a room.
    public static void Menu(Ui_Manager ui, LoadingController lc)
    {
        var tip = Ui("Tip_Txt", lc.Loading.transform, typeof(Text), typeof(MultipleTexts)).GetComponent<MultipleTexts>();
        tip.Texts = new List<string>(Tips); tip.TextHolder = tip.GetComponent<Text>(); tip.delay = TipDelay;
        var profile = Ui("Profile", ui.settings_Gui.thisPanel.transform).transform;
        foreach (var s in Stats) Ui(s + "_Stat", profile, typeof(Text), typeof(CharacterStatistics)).GetComponent<CharacterStatistics>().Stat = s;
        Toggle(ui.settings_Gui.music_Toggle, "MusicUpdate");
        Toggle(ui.settings_Gui.sound_Toggle, "SFXUpdate");
        Add<InteractableOnRoomOnly>(ui.gameOver_Gui.continue_Btn.gameObject);
    }

    static void Toggle(Toggle t, string id)
    {
        var s = Add<ToggleSender>(t.gameObject);
        s.DefaultValues = new CallValues { ID = id };
        t.onValueChanged.AddListener(s.OnToggled);
    }

    // Scene 1: a turning particle ring on every arena, floating diamonds on the fourth.
    public static void ArenaDecor(ArenaManager am)
    {
        for (int i = 0; i < am.AllArenas.Count; i++)
        {
            var field = am.AllArenas[i].ArenaParent.transform;
            Go("ParticleRing", field, typeof(PSCircleMove)).GetComponent<PSCircleMove>().speed = new Vector3(0, 30, 0);
            if (i != 3) continue;
            for (int d = 0; d < 3; d++)
            {
                var g = Go("Diamond" + d, field, typeof(Arena4_diamand_motion));
                g.transform.localPosition = new Vector3(-12 + d * 12, 4, 0);
                var m = g.GetComponent<Arena4_diamand_motion>(); m.Speed = 1; m.Amplitude = 0.5f; m.RotationSpeed = 30;
            }
        }
    }

    // A unit prefab: the body tinted by side, dust shown while "Run" is on, idle variants and a random idle id.
    public static void UnitParts(GameObject g, bool minion)
    {
        var body = GameObject.CreatePrefab("Body", g.transform, typeof(SkinnedMeshRenderer), typeof(MaterialTeam));
        body.GetComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { new Material((Shader)null) { name = g.name } };
        var mt = body.GetComponent<MaterialTeam>();
        if (minion) mt.MinionDataHolder = g.GetComponent<Minion>(); else mt.DataHolder = g.GetComponent<Unit>();
        mt.BlueTeam = new Material((Shader)null) { name = "BlueTeam" }; mt.RedTeam = new Material((Shader)null) { name = "RedTeam" };
        var dust = GameObject.CreatePrefab("RunDust", g.transform); dust.SetActive(false);
        var aeo = g.AddComponent<AnimatorEnabledObject>(); aeo.ObjectToCheck = dust; aeo.AnimatorValue = "Run";
        var anim = g.GetComponent<Animator>();
        anim.StateLength = 1f;
        foreach (var t in new[] { "Idle2", "Idle3" }) anim.AddParameter(t, AnimatorControllerParameterType.Trigger);
        anim.AddParameter("IdleId", AnimatorControllerParameterType.Float);
        var idle = ScriptableObject.CreateInstance<IdleMovementController>();
        Prefabs.SetField(idle, "triggerNames", new List<string> { "Idle2", "Idle3" });
        anim.AddBehaviour(idle);
        var rid = ScriptableObject.CreateInstance<RandomId>();
        rid.ValueChanging = "IdleId"; rid.FirstTimeLimits = new Vector2(0, 1); rid.Limits = new Vector2(0, 3);
        rid.CallMethod = "IdleEnded"; rid.CallExitMethod = "";
        anim.AddBehaviour(rid);
    }

    // A death effect prefab switches itself off after its lifetime.
    public static GameObject DeathEffect(GameObject g)
    {
        g.AddComponent<DisableByTime>().lifetime = EffectLifetime;
        return g;
    }
}
