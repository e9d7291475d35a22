using Eco.Gameplay.Players;

namespace ZenteZo.Entities
{
    /// <summary>
    /// A user's /welbeto-GoHome cooldown. Kept in memory only.
    /// </summary>
    public class TimerHome
    {
        public int OwnerId { get; set; }

        /// <summary>
        /// Remaining time in milliseconds.
        /// </summary>
        public float TimeLeft { get; set; }
        public bool Active { get; set; }
        public bool Initiated { get; set; }

        /// <summary>
        /// Name of the owning user, or null when the ID no longer resolves.
        /// </summary>
        public string OwnerName => UserManager.FindUserByID(OwnerId)?.Name;
    }
}
