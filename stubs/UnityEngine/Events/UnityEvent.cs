// Stand-in for the engine's UnityEngine.Events: the UnityAction delegates and UnityEvent with zero
// or one argument. Listeners added from code live only at run time (not copied by Instantiate).
// Calls wired in a scene (target object + method name + optional fixed argument) are data: they
// are copied by Instantiate, their target pointing into the copy, and are called by reflection,
// before the code-added listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired as in the scene: target, method name and an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName = "";
        public bool hasArgument;
        public Object objectArgument;
        public string valueArgument;
        public string valueType;

        // The fixed argument, stored as data so that Instantiate copies it.
        internal void SetArgument(object argument)
        {
            hasArgument = argument != null;
            objectArgument = argument as Object;
            if (argument == null || argument is Object) return;
            if (!(argument is bool || argument is int || argument is float || argument is string))
                throw new ArgumentException("a wired call takes a bool, int, float, string or object argument");
            valueType = argument.GetType().FullName;
            valueArgument = Convert.ToString(argument, System.Globalization.CultureInfo.InvariantCulture);
        }

        private object Argument =>
            objectArgument != null || valueType == null
                ? objectArgument
                : Convert.ChangeType(valueArgument, Type.GetType(valueType), System.Globalization.CultureInfo.InvariantCulture);

        internal void Call(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            var args = hasArgument ? new[] { Argument } : eventArgs;
            var candidates = target.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName).ToList();
            var method = candidates.FirstOrDefault(m => Fits(m, args));
            if (method == null && !hasArgument)
            {
                method = candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                args = new object[0];
            }
            if (method == null)
            {
                Debug.LogError("wired call " + target.GetType().Name + "." + methodName + " has no method taking these arguments");
                return;
            }
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (var i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                    return false;
            return true;
        }
    }

    /// <summary>What the event kinds share: the wired calls and the code-added listeners.</summary>
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> wired = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> listeners;

        private List<Delegate> Listeners => listeners ?? (listeners = new List<Delegate>());

        /// <summary>Wires a call that gets the event's own arguments (or none, if the method takes none).</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            AddPersistentListener(target, methodName, null);

        /// <summary>Wires a call with a fixed argument (bool, int, float, string or an object; null: none).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            var call = new PersistentCall { target = target, methodName = methodName ?? "" };
            call.SetArgument(argument);
            (wired ?? (wired = new List<PersistentCall>())).Add(call);
        }

        /// <summary>Removes the listeners added from code; wired calls stay.</summary>
        public void RemoveAllListeners() => Listeners.Clear();

        protected void Add(Delegate call)
        {
            if (call != null) Listeners.Add(call);
        }

        protected void Remove(Delegate call) => Listeners.RemoveAll(d => d.Equals(call));

        protected void Fire(object[] args, Action<Delegate> callListener)
        {
            if (wired != null)
                foreach (var call in wired.ToList()) call.Call(args);
            foreach (var listener in Listeners.ToList()) callListener(listener);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Fire(new object[0], d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Fire(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }
}
