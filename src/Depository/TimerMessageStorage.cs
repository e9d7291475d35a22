/*
 * Pairs a module on/off flag with the list of timer messages; the constructor sets both, replacing
 * the initial empty list.
 */
using ZenteZo.Entities;
using System.Collections.Generic;

namespace ZenteZo.Depository
{
    internal class TimerMessageStorage
    {
        public bool ModuleEnabled;
        public List<TimerMessage> TimerMsgsList = new List<TimerMessage>();

        public TimerMessageStorage(bool isEnabled, List<TimerMessage> storage)
        {
            this.ModuleEnabled = isEnabled;
            this.TimerMsgsList = storage;
        }
    }
}
