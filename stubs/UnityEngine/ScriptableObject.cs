// Stand-in for UnityEngine.ScriptableObject (Unity is not available here): CreateInstance runs Awake and OnEnable.
using System;

namespace UnityEngine
{
    /// <summary>
    /// CreateInstance fills serialized defaults and registers with EngineLoop before Awake runs;
    /// Unload raises OnDisable only while enabled, so a second call does nothing.
    /// </summary>
    public class ScriptableObject : Object
    {
        internal bool _enabled;

        public ScriptableObject()
        {
        }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var type = asm.GetType(className);
                if (type != null)
                    return CreateInstance(type);
            }
            return null;
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Serializer.FillDefaults(so);
            EngineLoop.RegisterScriptableObject(so);
            so.Load();
            return so;
        }

        // Awake and OnEnable, as when Unity loads or creates the asset.
        internal void Load()
        {
            Messages.Invoke(this, "Awake", null);
            _enabled = true;
            Messages.Invoke(this, "OnEnable", null);
        }

        internal void Unload()
        {
            if (_enabled)
            {
                _enabled = false;
                Messages.Invoke(this, "OnDisable", null);
            }
        }

        public void SetDirty()
        {
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
