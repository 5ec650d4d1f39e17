/*
 * Base for screen transitions. Enter and Exit store a completion callback and then call the
 * subclass's ProcessEnter or ProcessExit. The subclass calls SendEnterEndEvent or SendExitEndEvent
 * when it finishes. Stored callbacks are not cleared after they fire. A second Enter or Exit
 * before the first ends replaces the pending callback.
 */
using UnityEngine;
using System;

namespace SyreVik.Transition
{
    public abstract class BaseTransition : MonoBehaviour
    {
        private Action _enterEndCB;
        private Action _exitEndCB;

        public void Enter(Action inEndCB)
        {
            Enter(null, inEndCB);
        }

        public void Enter(object inData, Action inEndCB)
        {
            _enterEndCB = inEndCB;
            ProcessEnter(inData);
        }

        public void Exit(Action inEndCB)
        {
            _exitEndCB = inEndCB;
            ProcessExit();
        }

        protected abstract void ProcessEnter(object inData = null);
        protected abstract void ProcessExit();

        protected void SendEnterEndEvent()
        {
            if (_enterEndCB != null)
            {
                _enterEndCB();
            }
        }

        protected void SendExitEndEvent()
        {
            if ( _exitEndCB != null )
            {
                _exitEndCB();
            }
        }
    }
}
