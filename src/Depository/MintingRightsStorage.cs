using System.Collections.Generic;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for minting rights.
    /// </summary>
    public class MintingRightsStorage
    {
        /// <summary>
        /// Internal ID of the holder, mapped to the internal ID of each issuer and the file time
        /// (as text) when that issuer granted the right.
        /// </summary>
        public Dictionary<int, Dictionary<int, string>> MintRightsInternalIDs = new Dictionary<int, Dictionary<int, string>>();

        public MintingRightsStorage(Dictionary<int, Dictionary<int, string>> mintRightsInternalIDs)
        {
            this.MintRightsInternalIDs = mintRightsInternalIDs;
        }
    }
}
