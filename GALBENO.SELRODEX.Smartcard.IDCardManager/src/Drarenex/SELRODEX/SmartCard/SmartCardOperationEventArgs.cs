/*
 * Event arguments that carry one read-only OperationPhase value, fixed when the object is
 * constructed.
 */
using System;

namespace Drarenex.SELRODEX.SmartCard
{
    public class SmartCardOperationEventArgs : EventArgs
    {
        public readonly OperationPhase CurrentOperation;

        public SmartCardOperationEventArgs(OperationPhase currentOperation)
        { 
            CurrentOperation = currentOperation;
        }
    }
}
