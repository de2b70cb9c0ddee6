// Stand-in for the game framework's procedures (GameFramework.Fsm, GameFramework.Procedure): a
// procedure is a state of the procedure manager's state machine, told when it is entered and
// updated. The program declares one procedure and nothing runs a manager, so only the types it
// derives from and names are here.
namespace GameFramework.Fsm
{
    /// <summary>A state machine owned by a T.</summary>
    public interface IFsm<T> where T : class { }

    public abstract class FsmState<T> where T : class
    {
        protected virtual void OnEnter(IFsm<T> fsm) { }
        protected virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds) { }
    }
}

namespace GameFramework.Procedure
{
    public interface IProcedureManager { }

    public abstract class ProcedureBase : GameFramework.Fsm.FsmState<IProcedureManager> { }
}
