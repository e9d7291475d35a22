using System;
using System.Runtime.Serialization;
using Eco.Gameplay.Players;
using BanType = ZenteZo.Depository.Defaults.BanType;

namespace ZenteZo.Entities
{
    /// <summary>
    /// A temporary action ban. Only OwnerId, Expiration and Type are saved. Everything else is
    /// runtime state, so a ban read from TempBans.json comes back with LoadedFromFile set and all
    /// other flags cleared, and TempBansTimer works its time left out again from Expiration.
    /// </summary>
    public class TempBan
    {
        public int OwnerId { get; set; }

        /// <summary>
        /// Expiry as "dd.MM.yyyy HH:mm:ss" text, the saved source of truth.
        /// </summary>
        public string Expiration { get; set; }
        public BanType Type { get; set; }

        /// <summary>
        /// Remaining time in milliseconds.
        /// </summary>
        [IgnoreDataMember]
        public float TimeLeft { get; set; }
        [IgnoreDataMember]
        public bool Initiated { get; set; }
        [IgnoreDataMember]
        public bool Active { get; set; }

        /// <summary>
        /// True for every ban read from file; new bans set it to false.
        /// </summary>
        [IgnoreDataMember]
        public bool LoadedFromFile { get; set; } = true;
        [IgnoreDataMember]
        public bool Expired { get; set; }
        [IgnoreDataMember]
        public bool Malformed { get; set; }
        [IgnoreDataMember]
        public bool DatesOutOfRange { get; set; }

        /// <summary>
        /// Display name of the ban kind, also used to group bans in lists.
        /// </summary>
        [IgnoreDataMember]
        public string Name => Type switch
        {
            BanType.Ban => "Server ban",
            BanType.Mute => "Mute",
            BanType.WoodChopping => "Tree chopping ban",
            BanType.Mining => "Mining ban",
            BanType.Claiming => "Land claiming ban",
            _ => Type.ToString()
        };

        /// <summary>
        /// What the ban prevents, as in "You are currently prevented from chatting".
        /// </summary>
        [IgnoreDataMember]
        public string Action => Type switch
        {
            BanType.Ban => "playing on this server",
            BanType.Mute => "chatting",
            BanType.WoodChopping => "chopping trees",
            BanType.Mining => "mining",
            BanType.Claiming => "claiming land",
            _ => Type.ToString()
        };

        /// <summary>
        /// The banned user, or null when OwnerId no longer resolves.
        /// </summary>
        [IgnoreDataMember]
        public User User => UserManager.FindUserByID(OwnerId);

        [IgnoreDataMember]
        public string UserName => User?.Name;

        [IgnoreDataMember]
        public TimeSpan Duration => TimeSpan.FromMilliseconds(TimeLeft);
    }
}
