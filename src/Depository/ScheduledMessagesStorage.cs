using System.Collections.Generic;
using ZenteZo.Entities;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for scheduled messages, with a switch for the whole module.
    /// </summary>
    public class ScheduledMessagesStorage
    {
        public bool ModuleEnabled;
        public List<ScheduledMessage> ScheduledMessages = new List<ScheduledMessage>();
    }
}
