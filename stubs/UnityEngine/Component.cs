// Stand-in for UnityEngine.Component and Behaviour (Unity is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        internal override string GetObjectName() => _gameObject != null ? _gameObject.name : base.GetObjectName();

        internal override void SetObjectName(string value)
        {
            if (_gameObject != null)
                _gameObject.name = value;
            else
                base.SetObjectName(value);
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public Component GetComponent(string type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

        public void GetComponents<T>(List<T> results) => _gameObject.GetComponents(results);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => _gameObject.GetComponentsInChildren(includeInactive, results);

        public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => _gameObject.SendMessage(methodName, value, options);

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => _gameObject.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                EngineLoop.RefreshBehaviour(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }
}
