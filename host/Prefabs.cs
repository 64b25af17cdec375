/*
 * Turns catalog items into registered Resources prefabs at boot: each card becomes a Unit prefab,
 * each summon a Minion prefab kept for the minion pool, and each distinct projectile type and
 * death particle its own asset, plus one "AreaSet". Item properties are read from the item's JSON
 * custom data through S and F, which fall back to defaults when a key is absent or cannot be
 * parsed. Register must run before SetPools, which hands the kept minion and projectile lists to
 * the arena's managers; SetField is the reflection setter both of them use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using EpicSim3.Battle;
using UnityEngine;
using UnityEngine.AI;
using static Wire;

// The Resources prefabs: units and summons ("Final Prefabs/<name>"), projectiles, death effects, "AreaSet".
public static class Prefabs
{
    /// <summary>
    /// Id and Name come from the catalog entry; Data is its parsed custom data and is never null.
    /// </summary>
    public class Item { public string Id, Name; public JsonObject Data; }
    /// <summary>
    /// Filled by Register and cleared at its start, so a second boot does not double the pools.
    /// </summary>
    static readonly List<GameObject> minions = new List<GameObject>(), projectiles = new List<GameObject>();

    /// <summary>
    /// Name falls back to ItemId; empty custom data, or JSON that is not an object, gives an empty
    /// Data.
    /// </summary>
    static IEnumerable<Item> Items(string catalog) => PlayFab.StandIn.Catalog(catalog).Select(c => new Item
    {
        Id = c.ItemId, Name = c.DisplayName ?? c.ItemId,
        Data = string.IsNullOrEmpty(c.CustomData) ? new JsonObject() : JsonNode.Parse(c.CustomData) as JsonObject ?? new JsonObject()
    });

    /// <summary>
    /// Only items of the default catalog that carry a Health key count as cards.
    /// </summary>
    public static List<Item> Cards() => Items(null).Where(i => i.Data.ContainsKey("Health")).ToList();
    public static List<Item> Summons() => Items("Summons").ToList();
    public static IEnumerable<string> CardIds() => Cards().Select(c => c.Id);

    /// <summary>
    /// Returns the JSON value as text, or d when the key is absent or null; a JSON string gives its
    /// unquoted text and a number or boolean its literal, so "isAoe": true and "isAoe": "true" both
    /// read as "true".
    /// </summary>
    static string S(Item i, string k, string d = "") => i.Data.TryGetPropertyValue(k, out var v) && v != null ? v.ToString() : d;
    /// <summary>
    /// Parsed with the invariant culture: "2.5" gives 2.5, while a missing key or text such as
    /// "fast" gives d.
    /// </summary>
    static float F(Item i, string k, float d) => float.TryParse(S(i, k), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : d;

    /// <summary>
    /// Distinct, non-empty names found under any of six audio keys on cards and summons; MainScene
    /// makes one sound entry for each name.
    /// </summary>
    public static IEnumerable<string> AudioNames() =>
        Cards().Concat(Summons()).SelectMany(i => new[] { "SpawnAudio", "AbilityAudio", "AttackAudio", "DeathAudio", "AbilitySound", "AttackSound" }.Select(k => S(i, k))).Where(s => s != "").Distinct();

    static GameObject Asset(string path, GameObject g)
    {
        Resources.Register(path, g);
        return g;
    }

    static GameObject New(string name, params Type[] comps)
    {
        var g = GameObject.CreatePrefab(name);
        foreach (var c in comps) g.AddComponent(c);
        return g;
    }

    public static void Register()
    {
        minions.Clear(); projectiles.Clear();
        var cards = Cards(); var summons = Summons();
        // Cards are registered but not pooled; only summons go into minions.
        foreach (var c in cards) Asset("Final Prefabs/" + c.Name, UnitPrefab(c, false));
        foreach (var s in summons) minions.Add(Asset("Final Prefabs/" + s.Name, UnitPrefab(s, true)));
        // One projectile is made per distinct, non-empty Projectile_Type; a type of "3" becomes
        // "Final Prefabs/Projectile3".
        foreach (var t in cards.Concat(summons).Select(c => S(c, "Projectile_Type")).Where(s => s != "").Distinct())
            projectiles.Add(Asset("Final Prefabs/Projectile" + t, Projectile(t)));
        foreach (var d in cards.Concat(summons).Select(c => S(c, "DeathParticle")).Where(s => s != "").Distinct())
            Asset("DeathEffects/" + d, Parts.DeathEffect(New(d, typeof(PhotonView))));
        var area = New("AreaSet", typeof(SphereCollider), typeof(MeshRenderer), typeof(Spine.Unity.SkeletonAnimation), typeof(AreaSet), typeof(BaseOfSoldier), typeof(PhotonView));
        area.GetComponent<SphereCollider>().radius = 0.5f;
        area.GetComponent<AreaSet>().skeletonAnimation = area.GetComponent<Spine.Unity.SkeletonAnimation>();
        Asset("AreaSet", area);
    }

    public static void SetPools(EpicSim3.Battle.MinionManager mm, EpicSim3.Battle.ProjectileManager pm)
    {
        // Each minion pool entry pairs the prefab with its unit data Id, or 0 when that data is
        // null.
        if (mm != null)
            SetField(mm, "_minionMap", minions.Select(m => new MinionManager.MinionPrefabWithId { Id = m.GetComponent<Unit>().Data?.Id ?? 0, Prefab = m }).ToArray());
        // Substring(10) strips the ten letters of "Projectile", so "Projectile3" gives type 3.
        if (pm != null)
            SetField(pm, "_projectileMap", projectiles.Select(p => new ProjectileManager.TypedProjectilePrefab { Type = (ProjectileTypes)int.Parse(p.name.Substring(10)), Prefab = p }).ToArray());
    }

    /// <summary>
    /// Walks from the object's own type up through its base types and sets the first field named f,
    /// whatever its visibility; when no such field exists, the call does nothing.
    /// </summary>
    public static void SetField(object o, string f, object v)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var fi = t.GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
            if (fi != null) { fi.SetValue(o, v); return; }
        }
    }

    static GameObject Projectile(string type)
    {
        var g = New("Projectile" + type, typeof(MeshRenderer), typeof(PhotonView), typeof(TravelingProjectile));
        SetField(g.GetComponent<TravelingProjectile>(), "renderer", g.GetComponent<MeshRenderer>());
        return g;
    }

    static GameObject UnitPrefab(Item c, bool minion)
    {
        var g = New(c.Name, typeof(BoxCollider), typeof(Rigidbody), typeof(Animator), typeof(PhotonView), typeof(NavMeshAgent));
        if (minion) g.AddComponent<Minion>(); else g.AddComponent<Unit>();
        g.AddComponent<AttackController>();
        g.AddComponent<AiSpawnController>();
        g.AddComponent<AudioEffectsController>();
        var unit = g.GetComponent<Unit>();
        // A missing Projectile_Type counts as "0", which means melee unless the ability is A_Heal;
        // A_Heal makes the unit a healer ahead of either check.
        var ranged = S(c, "Projectile_Type", "0") != "0";
        // Ids that are not numbers become 0; the projectile type and details take the integer part
        // of the parsed float, so "2.0" gives 2.
        var data = new UnitData
        {
            Id = int.TryParse(c.Id, out var id) ? id : 0,
            Type = S(c, "AbilityId") == "A_Heal" ? UnitData.UnitTypes.Healer : ranged ? UnitData.UnitTypes.Ranged : UnitData.UnitTypes.Melee,
            Health = F(c, "Health", 100), MovementSpeed = F(c, "Speed", 2), Defense = F(c, "Defence", 0),
            Attack = new AttackData { Range = F(c, "Range", 1), Damage = F(c, "Damage", 10), Delay = F(c, "Delay", 1), IsAoe = S(c, "isAoe") == "true", AoeRange = F(c, "AoeRange", 0), Projectile = new ProjectileData { Type = (ProjectileTypes)(int)F(c, "Projectile_Type", 0), Details = (ProjectileDetails)(int)F(c, "Projectile_Details", 0), TravelSpeed = F(c, "Projectile_TravelTime", 0) } },
            Ability = new AbilityData(), Feats = new List<FeatData>(),
        };
        // The same data is written into the _data field and through the Data member.
        SetField(unit, "_data", data);
        unit.Data = data;
        g.GetComponent<Rigidbody>().drag = 4;
        // The agent stops at attack range: a unit with Range 5 halts 5 units short of its
        // destination.
        var agent = g.GetComponent<NavMeshAgent>(); agent.speed = data.MovementSpeed; agent.stoppingDistance = data.Attack.Range;
        var s = F(c, "Scale", 1); g.transform.localScale = new Vector3(s, s, s);
        // Fill runs over every behaviour before UnitParts adds the body, dust and animator setup
        // and before Trees.Build runs.
        foreach (var m in g.GetComponents<MonoBehaviour>()) Fill(m);
        Parts.UnitParts(g, minion);
        Trees.Build(g);
        return g;
    }
}
