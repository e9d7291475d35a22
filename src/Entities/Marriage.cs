using System.Collections.Generic;

namespace ZenteZo.Entities
{
    /// <summary>
    /// A marriage between two users, kept in Marriages.json.
    /// </summary>
    public class Marriage
    {
        public string Id { get; set; }

        /// <summary>
        /// Date of the marriage as a file time number in text.
        /// </summary>
        public string Date { get; set; }

        /// <summary>
        /// Internal IDs of both users.
        /// </summary>
        public KeyValuePair<int, int> Couple { get; set; }
    }
}
