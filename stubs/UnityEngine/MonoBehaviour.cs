// Stand-in for UnityEngine.MonoBehaviour (Unity is not available here): coroutines and Invoke run on EngineLoop's frames.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        /// <summary>
        /// In this stub the setter only stores the flag. In Unity's editor, setting it makes the
        /// instance run in edit mode.
        /// </summary>
        public bool runInEditMode { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.InvokeForEnumerator(this, methodName, value);
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c._root == routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);

        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c._methodName == methodName);

        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);

        public void CancelInvoke() => Invoker.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);

        public bool IsInvoking() => Invoker.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Invoker.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
