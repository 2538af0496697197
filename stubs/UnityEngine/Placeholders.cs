// Stands in for the Unity engine: what scene and prefab data would have set (serialized fields), and the field copy of Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Placeholders
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        static bool IsEngineBase(Type t) { return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object); }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                    if (!f.IsLiteral && !f.IsInitOnly) yield return f;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), true) || f.IsDefined(typeof(System.NonSerializedAttribute), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        internal static bool CanSerialize(Type t, int depth = 0)
        {
            if (depth > 4) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CanSerialize(t.GetGenericArguments()[0], depth + 1);
            if (t.Assembly == engine && t.IsValueType) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---------- blank placeholders for serialized references ----------

        internal static void Fill(Component c, int depth)
        {
            if (c.GetType().Assembly == engine) return;
            FillObject(c, c.GetType(), c.gameObject, depth);
        }

        static void FillObject(object target, Type type, GameObject owner, int depth)
        {
            for (var t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Inst))
                {
                    if (f.IsLiteral || f.IsInitOnly || !IsSerializedField(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
                    if (!CanSerialize(f.FieldType)) continue;
                    object v = f.GetValue(target);
                    if (v != null && !(v is Object && ((Object)v).destroyed)) continue;
                    var nv = Make(f.FieldType, f.Name, owner, depth);
                    if (nv != null) f.SetValue(target, nv);
                }
            }
        }

        /// <summary>
        /// Unity leaves an unassigned GameObject, Transform, Component or other Object reference
        /// null, but this stub fills it. It gives a new child object named after the field, a new
        /// component on such a child, the first live object of a type that keeps a static reference
        /// to itself, or a new instance of a concrete Object type. Strings get "", arrays and lists
        /// come back empty, and value types are left as they are.
        /// </summary>
        static object Make(Type ft, string name, GameObject owner, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft.IsValueType) return null;
            if (ft == typeof(GameObject)) return Child(owner, name).gameObject;
            if (typeof(Transform).IsAssignableFrom(ft)) return Child(owner, name);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                var ct = ft.IsAbstract || ft.IsInterface ? EngineHost.ConcreteFor(ft) : ft;
                if (ct == null) return null;
                if (IsSingleton(ct)) return EngineHost.LiveObjects(ct).FirstOrDefault();
                var g = Child(owner, name).gameObject;
                // A prefab held by a scene object is filled as its own root, as its asset would be.
                return EngineHost.AddComponent(g, ct, g.isAsset && !owner.isAsset ? EngineHost.PlaceholderDepth : depth - 1);
            }
            if (typeof(Object).IsAssignableFrom(ft))
            {
                var ot = ft.IsAbstract ? EngineHost.ConcreteFor(ft) : ft;
                if (ot == null || ot.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var o = (Object)Activator.CreateInstance(ot, true);
                o.name = name;
                return o;
            }
            if (depth <= 0 || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var poco = Activator.CreateInstance(ft, true);
            FillObject(poco, ft, owner, depth - 1);
            return poco;
        }

        // A field named as a prefab ("...prefab...", or the game's "pName" and "p_name") holds an asset: its placeholder
        // stays outside the scene (no messages).
        static Transform Child(GameObject owner, string name)
        {
            bool asset = owner.isAsset || name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                || name.Length > 1 && name[0] == 'p' && (name[1] == '_' || char.IsUpper(name[1]));
            var g = new GameObject(name, asset);
            if (asset == owner.isAsset) g.transform.SetParent(owner.transform, false);
            return g.transform;
        }

        static readonly Dictionary<Type, bool> singletons = new Dictionary<Type, bool>();
        static bool IsSingleton(Type t)
        {
            bool s;
            if (singletons.TryGetValue(t, out s)) return s;
            for (var b = t; !IsEngineBase(b) && b.Assembly != engine && !s; b = b.BaseType)
            {
                foreach (var f in b.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.IsAssignableFrom(t)) { s = true; break; }
            }
            singletons[t] = s;
            return s;
        }

        // ---------- Instantiate: copy what Unity serializes, references inside the copied tree remapped ----------

        internal static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            bool engineType = src.GetType().Assembly == engine;
            for (var t = src.GetType(); !IsEngineBase(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Inst))
                {
                    if (f.IsLiteral) continue;
                    if (!engineType && (f.IsInitOnly || !IsSerializedField(f) || !CanSerialize(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engineType, 0));
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool shallow, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
            var type = v.GetType();
            if (type.IsValueType || v is string || depth > 8) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var n = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) n.SetValue(CopyValue(arr.GetValue(i), map, shallow, depth + 1), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) l.Add(CopyValue(e, map, shallow, depth + 1));
                return l;
            }
            if (shallow || !type.IsDefined(typeof(SerializableAttribute), false) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
            var copy = Activator.CreateInstance(type, true);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Inst))
                    if (!f.IsLiteral && !f.IsInitOnly && IsSerializedField(f) && CanSerialize(f.FieldType)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false, depth + 1));
            return copy;
        }
    }
}
