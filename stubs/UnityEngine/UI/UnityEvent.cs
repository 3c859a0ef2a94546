// Stand-in for UnityEngine.Events (Unity is not here): UnityAction and UnityEvent with runtime
// listeners, called in the order they were added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> mCalls = new List<UnityAction>();
        public void AddListener(UnityAction call) { mCalls.Add(call); }
        /// <summary>
        /// Only one copy of a listener added more than once is removed here, whereas Unity's
        /// RemoveListener removes every added copy with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }
        public void Invoke() { foreach (var call in mCalls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }
        public void Invoke(T0 arg0) { foreach (var call in mCalls.ToArray()) call(arg0); }
    }
}
