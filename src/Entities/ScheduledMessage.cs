using System;
using System.Runtime.Serialization;

namespace ZenteZo.Entities
{
    /// <summary>
    /// Announcement made each day at Hour:Minutes server time. Only the first five members are
    /// saved; the trigger time and the time left are worked out again after every reload.
    /// </summary>
    public class ScheduledMessage
    {
        public string Title { get; set; }
        public bool ShowAsPopUp { get; set; }
        public int Hour { get; set; }
        public int Minutes { get; set; }
        public string Message { get; set; }

        [IgnoreDataMember]
        public bool Initiated { get; set; }

        /// <summary>
        /// Trigger time as "HH:mm:ss" text.
        /// </summary>
        [IgnoreDataMember]
        public string TriggerTime { get; set; }

        [IgnoreDataMember]
        public TimeSpan TimeLeft { get; set; }
    }
}
