namespace ZenteZo.Entities
{
    /// <summary>
    /// A cooldown of one command. Kept in memory only.
    /// </summary>
    public class TimerCommandCooldown
    {
        public string CommandName { get; set; }

        /// <summary>
        /// Remaining time in milliseconds.
        /// </summary>
        public float TimeLeft { get; set; }
        public bool Active { get; set; }
        public bool Initiated { get; set; }
    }
}
