namespace ZenteZo.Entities
{
    /// <summary>
    /// A moderator entry of the Settings file.
    /// </summary>
    public class Moderator
    {
        /// <summary>
        /// The user's Steam ID or SLG ID.
        /// </summary>
        public string Identifier { get; set; }
    }
}
