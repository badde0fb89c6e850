// Stands in for the engine's Instantiate: a deep copy of an object tree with its inner references re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, EngineBase(c.GetType()));
                }
            }
            root.name = source.name + "(Clone)";
            foreach (GameObject go in EngineHost.Tree(root))
            {
                EngineHost.objects.Add(go);
            }
            root.transform.parentTransform = parent;
            // A null parent throws here, unlike Unity, whose Instantiate puts the copy at the root
            // of the scene.
            parent.children.Add(root.transform);
            EngineHost.SyncTree(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go.tag = source.tag;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            Transform st = source.transform;
            // Every copied object gets a RectTransform, even where the original has a plain
            // Transform, unlike Unity, which keeps the original's transform type.
            RectTransform t = (RectTransform)RuntimeHelpers.GetUninitializedObject(typeof(RectTransform));
            CopyFields(st, t, map, typeof(Component));
            t.children.Clear();
            t.parentTransform = null;
            t.gameObject = go;
            go.components.Add(t);
            map[st] = t;
            foreach (Component c in source.components.Skip(1))
            {
                Component copy = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                copy.gameObject = go;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledValue = b.enabledValue;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        // The first class above the engine's own bases: their state (messages sent, owner) starts fresh.
        static Type EngineBase(Type t)
        {
            while (t.BaseType != typeof(Object) && t.BaseType != typeof(Component) && t.BaseType != typeof(Behaviour) && t.BaseType != typeof(MonoBehaviour))
            {
                t = t.BaseType;
            }
            return t.BaseType;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type stopAt)
        {
            // Every field is copied, private and unserialised ones too, unlike Unity, which copies
            // only serialised fields and leaves the rest at their constructor values.
            for (Type t = from.GetType(); t != null && t != stopAt; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        // References into the copied tree point at the copies; lists and arrays of them are copied.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is UnityEventBase ev)
            {
                return ev.CopyFor(map);
            }
            if (value is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
            {
                Array a = (Array)arr.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(Remap(a.GetValue(i), map), i);
                }
                return a;
            }
            if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    l.Add(Remap(item, map));
                }
                return l;
            }
            // A field holding a plain class object, or a list of them, shares that object with the
            // copy here, unlike Unity, which serialises it and so gives the copy its own.
            return value;
        }

        internal static Delegate RemapDelegate(Delegate d, Dictionary<Object, Object> map)
        {
            if (d.Target is Object target && map.TryGetValue(target, out Object copy) && d.GetInvocationList().Length == 1)
            {
                return Delegate.CreateDelegate(d.GetType(), copy, d.Method);
            }
            return d;
        }
    }
}
