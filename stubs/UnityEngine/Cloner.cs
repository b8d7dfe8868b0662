// Part of the Unity stand-in: Instantiate. Clones a whole hierarchy, copies serialized fields, remaps references
// that point inside the copy, then runs Awake/OnEnable on the clones.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go)
                return CloneGameObject(go, parent, worldSpace, position, rotation);
            if (original is Component c)
            {
                var clone = CloneGameObject(c.gameObject, parent, worldSpace, position, rotation);
                return clone._components[c.gameObject._components.IndexOf(c)];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Serializer.Copy(original, copy, null);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                EngineLoop.RegisterScriptableObject(so);
                so.Load();
            }
            return copy;
        }

        private static GameObject CloneGameObject(GameObject src, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var root = Shell(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs)
            {
                (from as ISerializationCallbackReceiver)?.OnBeforeSerialize();
                Serializer.Copy(from, to, map);
                (to as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            }
            // Built inactive so that no message runs before every clone is placed and registered.
            var rt = root.transform;
            root._activeSelf = false;
            root._isAsset = false;
            if (parent != null && !worldSpace && position == null)
            {
                rt.SetParent(parent, false);
            }
            else
            {
                rt.localPosition = position ?? src.transform.position;
                rt.localRotation = rotation ?? src.transform.rotation;
                rt.localScale = src.transform.lossyScale;
                rt.SetParent(parent, true);
            }
            if (!root.IsAsset)
            {
                foreach (var g in root.Descendants(true))
                    EngineLoop.RegisterGameObject(g);
                foreach (var (_, to) in pairs)
                    EngineLoop.Track(to);
            }
            root._activeSelf = src._activeSelf;
            EngineLoop.RefreshActivation(root);
            return root;
        }

        private static GameObject Shell(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var types = src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var go = new GameObject(src.name, true, types);
            go._activeSelf = src._activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            if (parent != null)
            {
                go._isAsset = false;
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AddClonedComponent(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in src.transform._children)
                Shell(child.gameObject, go.transform, map, pairs);
            return go;
        }
    }
}
