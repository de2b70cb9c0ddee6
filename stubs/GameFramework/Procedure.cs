// Stand-in for the game framework's procedures (GameFramework.Procedure): a procedure is a state
// of the procedure manager's state machine; the manager starts with one procedure and updates the
// current one.
using System;
using GameFramework.Fsm;

namespace GameFramework.Procedure
{
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure { get; }
        float CurrentProcedureTime { get; }
        void Initialize(params ProcedureBase[] procedures);
        void StartProcedure<T>() where T : ProcedureBase;
        T GetProcedure<T>() where T : ProcedureBase;
    }

    public abstract class ProcedureBase : FsmState<IProcedureManager> { }

    public sealed class ProcedureManager : IProcedureManager
    {
        private Fsm<IProcedureManager> _fsm;

        private Fsm<IProcedureManager> Machine =>
            _fsm ?? throw new InvalidOperationException("The procedure manager is not initialized.");

        public ProcedureBase CurrentProcedure => (ProcedureBase)_fsm?.CurrentState;
        public float CurrentProcedureTime => _fsm?.CurrentStateTime ?? 0f;

        public void Initialize(params ProcedureBase[] procedures) =>
            _fsm = new Fsm<IProcedureManager>("Procedures", this, procedures);

        public void StartProcedure<T>() where T : ProcedureBase => Machine.Start<T>();

        public T GetProcedure<T>() where T : ProcedureBase => Machine.GetState<T>();

        public void Update(float elapseSeconds, float realElapseSeconds) => _fsm?.Update(elapseSeconds, realElapseSeconds);

        public void Shutdown()
        {
            _fsm?.Shutdown();
            _fsm = null;
        }
    }
}
