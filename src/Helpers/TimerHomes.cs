using System.Linq;
using Eco.Gameplay.Players;
using ZenteZo.Entities;

namespace ZenteZo.Helpers
{
    /// <summary>
    /// Home teleport cooldowns, kept in ZenteZoPlugin.timerHomeList.
    /// </summary>
    public static class TimerHomes
    {
        /// <summary>
        /// The configured cooldown in minutes.
        /// </summary>
        public static float GetTimerHome()
        {
            return ZenteZoPlugin.userHomesSettings.TimerMinutes;
        }

        /// <summary>
        /// Returns null when the user has no timer.
        /// </summary>
        public static TimerHome GetUserHomeTimer(User user)
        {
            return ZenteZoPlugin.timerHomeList.FirstOrDefault(t => t.OwnerId == user.Id);
        }

        /// <summary>
        /// The new timer is neither initiated nor active; HomeTimersTimer starts it on its next
        /// pass.
        /// </summary>
        public static void CreateHomeTimer(User user)
        {
            ZenteZoPlugin.timerHomeList.Add(new TimerHome { OwnerId = user.Id, Initiated = false, Active = false });
        }
    }
}
