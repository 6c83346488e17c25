/*
 * Decides whether pending unknown event IDs need a new name-processing pass, judged by the state
 * of the existing processing task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
namespace Core.BL
{
    public partial class SportTypePayloadCompletedEventArgs : BasePayloadCompletedEventArgs<SportType>
    {
        private bool NeedsUnknownEventNamesProcessing
        {
            get
            {
                // With no pending IDs there is nothing to process, whatever the task state.
                if (UnknownEventsIds.Count <= 0)
                {
                    return false;
                }
                Task unknownEventNamesProccessTask = UnknownEventNamesProccessTask;
                // A missing or finished task, including a faulted or canceled one, allows a new
                // pass.
                if (unknownEventNamesProccessTask == null || UnknownEventNamesProccessTask.IsCompleted)
                {
                    return true;
                }
                TaskStatus taskStatus = UnknownEventNamesProccessTask.Status;
                switch (taskStatus)
                {
                    case TaskStatus.WaitingToRun:
                    case TaskStatus.Running:
                        return false;
                }
                // Statuses such as Created still yield true, while WaitingForActivation yields
                // false like the running states.
                return taskStatus != TaskStatus.WaitingForActivation;
            }
        }
    }
}
