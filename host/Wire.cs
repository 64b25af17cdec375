/*
 * Creates GameObjects and components for a UI hierarchy and fills their serialized fields by
 * reflection. Fill visits each game-assembly object once. Null strings, arrays and lists become
 * empty, and missing Unity references become new objects under the owner's transform. Nested
 * serializable classes recurse under a child named after their field. Known records the game
 * components that Add creates, so Make can resolve references to them; Clear resets it and the
 * visited set between builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// Fills null serialized Inspector references with blank named placeholders, as a saved scene would hold them.
public static class Wire
{
    /// <summary>
    /// Only types from the assembly holding Ui_Manager are walked, registered or instantiated;
    /// Unity and library fields are left alone.
    /// </summary>
    static readonly Assembly Game = typeof(Ui_Manager).Assembly;
    /// <summary>
    /// Reference equality, so objects equal by Equals are still filled separately, and a cycle
    /// stops at the second visit.
    /// </summary>
    static readonly HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
    public static readonly List<Component> Known = new List<Component>();

    public static void Clear() { seen.Clear(); Known.Clear(); }

    /// <summary>
    /// The `&amp;&amp; k` uses Unity's object truth test, skipping registered components that have
    /// since been destroyed.
    /// </summary>
    public static T FirstKnown<T>() where T : Component => (T)Known.FirstOrDefault(k => k is T && k);

    public static GameObject Go(string name, Transform parent = null, params Type[] comps)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        foreach (var c in comps) Add(g, c);
        return g;
    }

    public static Component Add(GameObject g, Type t)
    {
        var c = g.GetComponent(t) ?? g.AddComponent(t);
        if (c.GetType().Assembly == Game && !Known.Contains(c)) Known.Add(c);
        // Inline serializable fields left null are constructed, non-public constructors allowed,
        // but only filled later when Fill reaches them.
        foreach (var f in Fields(c.GetType()))
            if (Plain(f.FieldType) && f.GetValue(c) == null) f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
        return c;
    }

    public static T Add<T>(GameObject g) where T : Component => (T)Add(g, typeof(T));

    static bool Serialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

    static IEnumerable<FieldInfo> Fields(Type t)
    {
        // Climbs base types only while they are in the game assembly, so MonoBehaviour's fields
        // are never touched; DeclaredOnly keeps each level's fields from repeating.
        for (; t != null && t.Assembly == Game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (Serialized(f)) yield return f;
    }

    static bool Plain(Type t) => t.Assembly == Game && t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute)) && !t.IsAbstract;

    public static T Fill<T>(T target, Transform under = null) where T : class { FillObj(target, under); return target; }

    static void FillObj(object target, Transform under)
    {
        if (target == null || !seen.Add(target)) return;
        if (under == null && target is Component cc) under = cc.transform;
        // Only plain objects with a parent transform treat fields named "this..." as the group
        // itself, e.g. a thisPanel GameObject or thisCanvasGroup component.
        bool grp = !(target is Object) && under != null;
        foreach (var f in Fields(target.GetType()))
        {
            var ft = f.FieldType; var v = f.GetValue(target);
            if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
            else if (ft.IsArray) { if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0)); else FillList((IList)v, under); }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(target, Activator.CreateInstance(ft)); else FillList((IList)v, under); }
            else if (typeof(Object).IsAssignableFrom(ft))
            {
                // Fields hidden from the Inspector and ones already holding a live object keep
                // their value.
                if (f.IsDefined(typeof(HideInInspector)) || (v is Object o && o)) continue;
                var m = grp && f.Name.StartsWith("this") ? Self(ft, under) : Make(ft, f.Name, under);
                if (m != null) f.SetValue(target, m);
            }
            else if (Plain(ft))
            {
                if (v == null) { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
                // Each nested plain object gets a child named after its field, so field X under
                // Canvas puts its buttons under Canvas/X.
                FillObj(v, Group(under, f.Name));
            }
        }
    }

    static Object Self(Type t, Transform g)
    {
        if (t == typeof(GameObject)) return g.gameObject;
        if (t == typeof(Transform) || t == typeof(RectTransform)) return g;
        return g.GetComponent(t) ?? g.gameObject.AddComponent(t);
    }

    static void FillList(IList l, Transform under)
    {
        // Elements share the same parent with no per-element group; null entries and Unity objects
        // are left as they are.
        for (int i = 0; i < l.Count; i++) if (l[i] != null && Plain(l[i].GetType())) FillObj(l[i], under);
    }

    static Transform Group(Transform under, string name)
    {
        if (under == null) return null;
        var t = under.Find(name);
        return t != null ? t : Go(name, under).transform;
    }

    static Component Up(Transform t, Type ft) { for (; t != null; t = t.parent) { var c = t.GetComponent(ft); if (c != null) return c; } return null; }

    public static Object Make(Type ft, string name, Transform under)
    {
        if (ft == typeof(GameObject)) return Go(name, under);
        if (typeof(Component).IsAssignableFrom(ft))
        {
            // Game components are never created here: the nearest on the parent chain wins, then
            // the first live one in Known, else null.
            if (ft.Assembly == Game) return Up(under, ft) ?? Known.FirstOrDefault(k => ft.IsInstanceOfType(k) && k);
            if (ft == typeof(Transform)) return Go(name, under).transform;
            var t = ft.IsAbstract ? (typeof(Graphic).IsAssignableFrom(ft) ? typeof(Image) : null) : ft;
            if (t == null) return null;
            var g = Go(name, under);
            if (t == typeof(RectTransform)) return g.GetComponent<RectTransform>() ?? g.AddComponent<RectTransform>();
            // Button and Toggle need a Graphic to target, so an Image is added first on the same
            // object.
            if (t == typeof(Button) || t == typeof(Toggle)) g.AddComponent<Image>();
            var c = g.AddComponent(t);
            if (t == typeof(Button)) ((Button)c).targetGraphic = g.GetComponent<Image>();
            if (t == typeof(Toggle)) ((Toggle)c).targetGraphic = g.GetComponent<Image>();
            // Deck_Gui reads and resizes deck_Scroll.content, so a ScrollRect gets a "Content"
            // child as its content.
            if (t == typeof(ScrollRect)) ((ScrollRect)c).content = Go("Content", g.transform).AddComponent<RectTransform>();
            return c;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(ft))
        {
            var so = ScriptableObject.CreateInstance(ft); so.name = name; FillObj(so, null); return so;
        }
        if (ft.IsAbstract) return null;
        var a = (Object)Activator.CreateInstance(ft, true); a.name = name; return a;
    }

    public static T Blank<T>(string name) where T : Object => (T)Make(typeof(T), name, null);

    /// <summary>
    /// Pads to n entries without shrinking; with one entry, n = 3 and name "Slot", Slot1 and Slot2
    /// are added, Unity objects through Make and plain objects filled under their own group.
    /// </summary>
    public static List<T> Sized<T>(List<T> list, int n, string name, Transform under) where T : class
    {
        while (list.Count < n) list.Add((T)(typeof(Object).IsAssignableFrom(typeof(T)) ? (object)Make(typeof(T), name + list.Count, under) : Fill((T)Activator.CreateInstance(typeof(T), true), Group(under, name + list.Count))));
        return list;
    }

    public static T[] Sized<T>(T[] arr, int n, string name, Transform under) where T : class
    {
        return Sized((arr ?? new T[0]).ToList(), n, name, under).ToArray();
    }
}
