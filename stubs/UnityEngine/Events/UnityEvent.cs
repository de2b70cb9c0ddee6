// Stand-in for the engine's UnityEngine.Events: the UnityAction delegates and UnityEvent with zero
// or one argument. Listeners added from code live only at run time (not copied by Instantiate).
// Calls wired in a scene (target object + name of a parameterless method) are data: they are
// copied by Instantiate, their target pointing into the copy, and are called by reflection,
// before the code-added listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired as in the scene: target and the name of its parameterless method.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName = "";

        internal void Call()
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            var method = target.GetType().GetMethod(methodName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                Debug.LogError("wired call " + target.GetType().Name + "." + methodName + " has no method taking no arguments");
                return;
            }
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    /// <summary>What the event kinds share: the wired calls and the code-added listeners.</summary>
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> wired = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> listeners;

        private List<Delegate> Listeners => listeners ?? (listeners = new List<Delegate>());

        /// <summary>Wires a call of the target's parameterless method of that name.</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            (wired ?? (wired = new List<PersistentCall>())).Add(new PersistentCall { target = target, methodName = methodName ?? "" });

        /// <summary>Removes the listeners added from code; wired calls stay.</summary>
        public void RemoveAllListeners() => Listeners.Clear();

        protected void Add(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        protected void Remove(Delegate call) => Listeners.RemoveAll(d => d.Equals(call));

        protected void Fire(Action<Delegate> callListener)
        {
            if (wired != null)
                foreach (var call in wired.ToList()) call.Call();
            foreach (var listener in Listeners.ToList()) callListener(listener);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Fire(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Fire(d => ((UnityAction<T0>)d)(arg0));
    }
}
