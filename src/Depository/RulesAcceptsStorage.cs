using System.Collections.Generic;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the internal IDs of users who accepted the rules.
    /// </summary>
    public class RulesAcceptsStorage
    {
        public List<int> AcceptedInternalIDs = new List<int>();

        public RulesAcceptsStorage(List<int> acceptedInternalIDs)
        {
            this.AcceptedInternalIDs = acceptedInternalIDs;
        }
    }
}
