/*
 * A GameFramework procedure state that runs only the base entry logic and does nothing each frame.
 */
using UnityEngine;
using GameFramework.Fsm;
using GameFramework.Procedure;

namespace GameFrameworkExample
{
    public class ProcedureExample : ProcedureBase
    {
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
        }

        /// <summary>
        /// This method is empty, so the procedure never moves to another state by itself.
        /// </summary>
        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
         
        }
    }
}
