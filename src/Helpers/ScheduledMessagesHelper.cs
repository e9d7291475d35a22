using System;
using System.Globalization;
using System.Linq;
using ZenteZo.Depository;
using ZenteZo.Entities;

namespace ZenteZo.Helpers
{
    public static class ScheduledMessagesHelper
    {
        /// <summary>
        /// Hour and Minutes as "HH:mm:ss", or as "HH:mm" without seconds.
        /// </summary>
        public static string FormatTriggerTime(ScheduledMessage message, bool withSeconds)
        {
            string time = message.Hour.ToString("D2") + ":" + message.Minutes.ToString("D2");
            return withSeconds ? time + ":00" : time;
        }

        /// <summary>
        /// Time from now until the next time the clock shows triggerTime, both as "HH:mm:ss". It
        /// wraps past midnight, so at 23:00:00 a trigger of 01:30:00 is 2 hours 30 minutes away.
        /// Equal times give zero.
        /// </summary>
        public static TimeSpan GetTimeLeft(string now, string triggerTime)
        {
            TimeSpan left = TimeSpan.ParseExact(triggerTime, @"hh\:mm\:ss", CultureInfo.InvariantCulture)
                - TimeSpan.ParseExact(now, @"hh\:mm\:ss", CultureInfo.InvariantCulture);
            return left < TimeSpan.Zero ? left + TimeSpan.FromDays(1) : left;
        }

        /// <summary>
        /// Due when the countdown has run out or the clock shows the trigger time. The clock test
        /// keeps the message on time when the one-second countdown falls behind.
        /// </summary>
        public static bool CheckScheduledTrigger(ScheduledMessage message)
        {
            return message.TimeLeft <= TimeSpan.Zero || DateTime.Now.ToString("HH:mm:ss") == message.TriggerTime;
        }

        /// <summary>
        /// First stored message whose title contains the text, ignoring case, or null. It is an
        /// element of the stored list, so it can be removed from that list by reference.
        /// </summary>
        public static ScheduledMessage GetMatchScheduledMsg(string title)
        {
            return ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ScheduledMessages
                .Find(m => m.Title.Contains(title, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsMultipleScheduledMsg(string title)
        {
            return ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ScheduledMessages
                .Count(m => m.Title.Contains(title, StringComparison.OrdinalIgnoreCase)) > 1;
        }
    }
}
