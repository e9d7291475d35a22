/*
 * Holds the marriages in one list, which the constructor takes from its caller in place of the
 * empty default.
 */
using System.Collections.Generic;
using ZenteZo.Entities;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for marriages.
    /// </summary>
    public class MarriagesStorage
    {
        public List<Marriage> Marriages = new List<Marriage>();

        public MarriagesStorage(List<Marriage> marriages)
        {
            // Keeps the caller's list itself, not a copy, so null leaves Marriages null.
            this.Marriages = marriages;
        }
    }
}
