// Stand-in for the Unity engine's Instantiate: clones a hierarchy with its components' serialized fields,
// re-pointing references to objects inside the original at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            foreach (Transform t in source.transform.Subtree())
            {
                GameObject copy = new GameObject(t.name) { layer = t.gameObject.layer, tag = t.gameObject.tag };
                copy._ActiveSelf = t.gameObject._ActiveSelf;
                copy._IsAsset = true;
                map[t.gameObject] = copy;
                map[t] = copy.transform;
                copy.transform.localPosition = t.localPosition;
                copy.transform.localRotation = t.localRotation;
                copy.transform.localScale = t.localScale;
                if (root == null) root = copy;
                else copy.transform.SetParent((Transform)map[t.parent], false);
                foreach (Component c in t.gameObject._Components.Skip(1))
                {
                    if (c._Destroyed) continue;
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc._GameObject = copy;
                    copy._Components.Add(cc);
                    map[c] = cc;
                }
            }
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, pair.Value, map);

            // Kept switched off while it is placed, so its scripts wake only once it is whole.
            root.name = source.name + "(Clone)";
            bool active = root._ActiveSelf;
            root._ActiveSelf = false;
            foreach (Transform t in root.transform.Subtree()) t.gameObject._IsAsset = false;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            else root._Scene = Engine.CreationScene;
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            root._ActiveSelf = active;
            foreach (Transform t in root.transform.Subtree())
                if (t.gameObject.activeInHierarchy) Engine.Activate(t.gameObject);
            return map[original];
        }

        static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f))
                        f.SetValue(to, CloneValue(f.GetValue(from), map));
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CloneValue(a.GetValue(i), map), i);
                    return arr;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CloneValue(item, map));
                return list;
            }
            if (type.IsClass && type.IsSerializable && !(value is IDictionary) && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) f.SetValue(copy, CloneValue(f.GetValue(value), map));
                return copy;
            }
            // Any other value is returned as it is. Structs are copied by value, but a dictionary,
            // or a class without [Serializable], is shared by the original and the clone in this
            // stub. Unity does not serialize such fields, so its clone keeps its own initial value
            // instead.
            return value;
        }
    }
}
