using System.Runtime.Serialization;

namespace ZenteZo.Entities
{
    /// <summary>
    /// Announcement repeated every TimerMinutes. Only the first four members are saved; the
    /// countdown starts again after every reload.
    /// </summary>
    public class TimerMessage
    {
        public string Title { get; set; }
        public bool ShowAsPopup { get; set; }
        public float TimerMinutes { get; set; }
        public string Message { get; set; }

        [IgnoreDataMember]
        public bool Initiated { get; set; }

        /// <summary>
        /// Remaining time in milliseconds.
        /// </summary>
        [IgnoreDataMember]
        public float TimeLeft { get; set; }
    }
}
