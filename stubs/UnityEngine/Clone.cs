// Stand-in for Unity's UnityEngine Object.Instantiate (clones a GameObject tree and its serialized fields); not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Clone
    {
        static readonly Assembly core = typeof(Object).Assembly;
        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        internal static Object Make(Object original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot, bool place)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var n = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = n;
                CopyFields(so, n, map, 0);
                n.m_name = so.name + "(Clone)";
                n.OnCloned(so);
                n.Wake();
                return n;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            World.suspend++;
            try
            {
                root = CopyTree(srcGo, map);
                root.m_name = srcGo.m_name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && sc.GetType() != typeof(Transform)) CopyFields(sc, kv.Value, map, 0);
                if (parent != null) root.tr.SetParent(parent, worldStays);
                if (place) { root.tr.position = pos; root.tr.rotation = rot; }
            }
            finally { World.suspend--; }
            foreach (var kv in map.ToArray()) if (kv.Key is Object o) ((Object)kv.Value).OnCloned(o);
            World.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.m_name, src.tr.GetType(), false) { tag = src.tag, layer = src.layer, m_active = src.m_active };
            map[src] = g; map[src.tr] = g.tr;
            g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.dead) continue;
                var n = World.Create(c.GetType(), g);
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                g.comps.Add(n); World.Register(n); map[c] = n;
            }
            foreach (var ch in src.tr.children)
            {
                var cg = CopyTree(ch.go, map);
                cg.tr.m_parent = g.tr; g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (t.Assembly != core && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (TryCopy(f.FieldType, f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
                }
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t)
            || (t.IsValueType && (t.Assembly == core || t.IsDefined(typeof(SerializableAttribute), false)))
            || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && t.Namespace?.StartsWith("System") != true);

        static bool TryCopy(Type ft, object v, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            if (!Serializable(ft) || depth > 10) return false;
            // A null reference to a serializable plain class stays null in the clone, while Unity
            // fills such a field with a new default instance.
            if (v == null || ft.IsPrimitive || ft.IsEnum || v is string || v is decimal) return true;
            // Through this map, two fields that share one plain class object still share one copy;
            // Unity serializes such objects inline, so each field would get its own copy.
            if (map.TryGetValue(v, out var m)) { r = m; return true; }
            if (v is Object) return true;
            if (ft.IsArray)
            {
                var a = (Array)v; var et = ft.GetElementType(); var n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(et, a.GetValue(i), map, depth + 1, out var e)) n.SetValue(e, i);
                r = n; return true;
            }
            if (v is IList list && ft.IsGenericType)
            {
                var et = ft.GetGenericArguments()[0]; var n = (IList)Activator.CreateInstance(ft);
                foreach (var x in list) { TryCopy(et, x, map, depth + 1, out var e); n.Add(e); }
                r = n; return true;
            }
            var vt = v.GetType();
            if (vt.IsValueType && vt.Assembly == core) return true;
            var copy = vt.IsValueType ? v : vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo ci ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(vt);
            if (!vt.IsValueType) map[v] = copy;
            CopyFields(v, copy, map, depth + 1);
            r = copy; return true;
        }
    }
}
