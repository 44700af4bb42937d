/*
 * Event arguments naming the host environment whose unread message count is to be updated.
 */
using EnsureThat;
using brataVik.Models;

namespace brataVik.DTO
{
    public class UpdateUnreadMessageCountEventArgs : System.EventArgs
    {
        public TargetHostEnvironment TargetHostEnvironment { get; set; }

        public UpdateUnreadMessageCountEventArgs(TargetHostEnvironment targetHostEnvironment)
        {
            // EnsureThat throws on null, so a newly built instance always holds a non-null
            // environment.
            EnsureArg.IsNotNull(targetHostEnvironment, nameof(targetHostEnvironment));

            TargetHostEnvironment = targetHostEnvironment;
        }
    }
}
