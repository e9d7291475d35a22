using System;
using System.Linq;
using ZenteZo.Depository;
using ZenteZo.Entities;

namespace ZenteZo.Helpers
{
    public static class TimerMessagesHelper
    {
        /// <summary>
        /// First stored message whose title contains the text, ignoring case, or null. It is an
        /// element of the stored list, so it can be removed from that list by reference.
        /// </summary>
        public static TimerMessage GetMatchTimerMsg(string title)
        {
            return ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").TimerMsgsList
                .Find(m => m.Title.Contains(title, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsMultipleTimerMsg(string title)
        {
            return ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").TimerMsgsList
                .Count(m => m.Title.Contains(title, StringComparison.OrdinalIgnoreCase)) > 1;
        }
    }
}
