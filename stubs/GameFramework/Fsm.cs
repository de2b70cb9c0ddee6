// Stand-in for the game framework's finite state machines (GameFramework.Fsm): a machine has an
// owner and a set of states, one of them current; a state is told when it is entered, updated
// (with the elapsed game and real time) and left, and asks its machine to change state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        string Name { get; }
        T Owner { get; }
        bool IsRunning { get; }
        FsmState<T> CurrentState { get; }
        /// <summary>Seconds (game time) since the current state was entered.</summary>
        float CurrentStateTime { get; }
        TState GetState<TState>() where TState : FsmState<T>;
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm) { }
        protected internal virtual void OnEnter(IFsm<T> fsm) { }
        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) { }
        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown) { }
        protected internal virtual void OnDestroy(IFsm<T> fsm) { }

        /// <summary>Leaves this state and enters the machine's state of type TState.</summary>
        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T> =>
            ((Fsm<T>)fsm).ChangeState(typeof(TState));
    }

    public sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> _states = new Dictionary<Type, FsmState<T>>();

        public string Name { get; }
        public T Owner { get; }
        public bool IsRunning => CurrentState != null;
        public FsmState<T> CurrentState { get; private set; }
        public float CurrentStateTime { get; private set; }

        public Fsm(string name, T owner, params FsmState<T>[] states)
        {
            if (states == null || states.Length == 0) throw new ArgumentException("A state machine needs states.");
            Name = name ?? "";
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
            foreach (var state in states)
            {
                if (_states.ContainsKey(state.GetType()))
                    throw new ArgumentException($"State {state.GetType().Name} is already in the machine.");
                _states.Add(state.GetType(), state);
                state.OnInit(this);
            }
        }

        public TState GetState<TState>() where TState : FsmState<T> =>
            _states.TryGetValue(typeof(TState), out var s) ? (TState)s : null;

        public IEnumerable<FsmState<T>> States => _states.Values.ToArray();

        public void Start<TState>() where TState : FsmState<T> => Start(typeof(TState));

        public void Start(Type stateType)
        {
            if (IsRunning) throw new InvalidOperationException("The state machine is already running.");
            Enter(Find(stateType));
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState == null) return;
            CurrentStateTime += elapseSeconds;
            CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
        }

        public void Shutdown()
        {
            if (CurrentState != null) CurrentState.OnLeave(this, true);
            CurrentState = null;
            CurrentStateTime = 0f;
            foreach (var state in _states.Values) state.OnDestroy(this);
            _states.Clear();
        }

        internal void ChangeState(Type stateType)
        {
            if (CurrentState == null) throw new InvalidOperationException("The state machine is not running.");
            var next = Find(stateType);
            CurrentState.OnLeave(this, false);
            Enter(next);
        }

        private FsmState<T> Find(Type stateType) =>
            _states.TryGetValue(stateType, out var s) ? s : throw new ArgumentException($"No state {stateType.Name} in the machine.");

        private void Enter(FsmState<T> state)
        {
            CurrentState = state;
            CurrentStateTime = 0f;
            state.OnEnter(this);
        }
    }
}
