/*
 * Holds a minimum and maximum lock journal position, set only by the constructor and returned by
 * Flatten.
 */
namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    public class LockJournalMinMaxPositionInfo
    {
        public LockJournalMinMaxPositionInfo(long minimum, long maximum)
        {
            MinimumPosition = minimum;
            MaximumPosition = maximum;
        }

        public long MinimumPosition { get; private set; }
        public long MaximumPosition { get; private set; }
    }
}
