// Stand-in for the engine's event types (UnityEngine.Events): UnityAction delegates and
// UnityEvent with zero to three arguments. Runtime listeners (AddListener) are not serialized, so
// Instantiate does not copy them; persistent calls (a target object, a method name and an
// optional fixed argument, as the inspector wires them) are serialized, are copied by
// Instantiate with their targets pointing into the copy, and are invoked by reflection before
// the runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>How a persistent call gets its arguments.</summary>
    public enum PersistentListenerMode
    {
        /// <summary>The event's own arguments are passed (a method taking them).</summary>
        EventDefined,
        /// <summary>No argument.</summary>
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    /// <summary>One inspector-wired call: target object, method name and an optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object m_Target;
        [SerializeField] private string m_MethodName = "";
        [SerializeField] private PersistentListenerMode m_Mode = PersistentListenerMode.EventDefined;
        [SerializeField] private UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
        [SerializeField] private Object m_ObjectArgument;
        [SerializeField] private int m_IntArgument;
        [SerializeField] private float m_FloatArgument;
        [SerializeField] private string m_StringArgument = "";
        [SerializeField] private bool m_BoolArgument;

        public PersistentCall() { }

        public PersistentCall(Object target, string methodName, PersistentListenerMode mode)
        {
            m_Target = target;
            m_MethodName = methodName ?? "";
            m_Mode = mode;
        }

        public Object target => m_Target;
        public string methodName => m_MethodName;
        public PersistentListenerMode mode => m_Mode;
        public UnityEventCallState callState { get => m_CallState; set => m_CallState = value; }

        internal void SetArgument(object argument)
        {
            switch (argument)
            {
                case null: m_Mode = PersistentListenerMode.Void; break;
                case bool b: m_Mode = PersistentListenerMode.Bool; m_BoolArgument = b; break;
                case int i: m_Mode = PersistentListenerMode.Int; m_IntArgument = i; break;
                case float f: m_Mode = PersistentListenerMode.Float; m_FloatArgument = f; break;
                case double d: m_Mode = PersistentListenerMode.Float; m_FloatArgument = (float)d; break;
                case string s: m_Mode = PersistentListenerMode.String; m_StringArgument = s; break;
                case Object o: m_Mode = PersistentListenerMode.Object; m_ObjectArgument = o; break;
                default: throw new ArgumentException("A persistent call takes a bool, int, float, string or Object argument.");
            }
        }

        /// <summary>The fixed argument of this call, or null for the event's own arguments / none.</summary>
        public object argument
        {
            get
            {
                switch (m_Mode)
                {
                    case PersistentListenerMode.Object: return m_ObjectArgument;
                    case PersistentListenerMode.Int: return m_IntArgument;
                    case PersistentListenerMode.Float: return m_FloatArgument;
                    case PersistentListenerMode.String: return m_StringArgument;
                    case PersistentListenerMode.Bool: return m_BoolArgument;
                    default: return null;
                }
            }
        }

        internal void Invoke(object[] eventArgs)
        {
            if (m_CallState == UnityEventCallState.Off || !Object.IsAlive(m_Target) || string.IsNullOrEmpty(m_MethodName))
                return;
            var type = m_Target.GetType();
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var methods = type.GetMethods(flags).Where(m => m.Name == m_MethodName).ToList();
            MethodInfo method = null;
            object[] args = null;
            if (m_Mode == PersistentListenerMode.EventDefined)
            {
                method = methods.FirstOrDefault(m => Accepts(m, eventArgs));
                args = eventArgs;
                if (method == null)
                {
                    method = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                    args = new object[0];
                }
            }
            else if (m_Mode == PersistentListenerMode.Void)
            {
                method = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                args = new object[0];
            }
            else
            {
                args = new[] { argument };
                method = methods.FirstOrDefault(m => Accepts(m, args));
            }
            if (method == null)
            {
                Debug.LogError($"Persistent call: no method {type.Name}.{m_MethodName} fits the arguments.");
                return;
            }
            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                // As with a listener added by code, the exception reaches the caller of Invoke.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static bool Accepts(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (var i = 0; i < ps.Length; i++)
            {
                var pt = ps[i].ParameterType;
                if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }
    }

    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_RuntimeCalls = new List<Delegate>();

        private List<PersistentCall> Persistent => m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>());
        private List<Delegate> Runtime => m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>());

        /// <summary>Wires a call as the inspector does: the method gets the event's arguments, or none.</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            Persistent.Add(new PersistentCall(target, methodName, PersistentListenerMode.EventDefined));

        /// <summary>Wires a call with a fixed argument (bool, int, float, string or Object; null for none).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            var call = new PersistentCall(target, methodName, PersistentListenerMode.Void);
            call.SetArgument(argument);
            Persistent.Add(call);
        }

        public void RemovePersistentListener(int index) => Persistent.RemoveAt(index);
        public int GetPersistentEventCount() => Persistent.Count;
        public Object GetPersistentTarget(int index) => Persistent[index].target;
        public string GetPersistentMethodName(int index) => Persistent[index].methodName;
        public PersistentCall GetPersistentCall(int index) => Persistent[index];
        public void SetPersistentListenerState(int index, UnityEventCallState state) => Persistent[index].callState = state;

        /// <summary>The number of listeners added by code.</summary>
        public int GetRuntimeEventCount() => Runtime.Count;

        /// <summary>Removes the listeners added by code; the persistent calls stay, as in the engine.</summary>
        public void RemoveAllListeners() => Runtime.Clear();

        protected void AddCall(Delegate call)
        {
            if (call != null) Runtime.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            // Removes every registration of an equal delegate (same target and method).
            Runtime.RemoveAll(d => d.Equals(call));
        }

        /// <summary>Persistent calls first, then the runtime listeners, each over a snapshot.</summary>
        protected void InvokeCalls(object[] args, Action<Delegate> invokeRuntime)
        {
            foreach (var call in Persistent.ToList()) call.Invoke(args);
            foreach (var d in Runtime.ToList()) invokeRuntime(d);
        }

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeCalls(new object[0], d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeCalls(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) =>
            InvokeCalls(new object[] { arg0, arg1 }, d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) =>
            InvokeCalls(new object[] { arg0, arg1, arg2 }, d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
    }
}
