namespace ZenteZo.Entities
{
    /// <summary>
    /// One of the three built-in staff tags: Admin, Moderator or ServerOwner.
    /// </summary>
    public class ChatTagSpecial
    {
        public string Title { get; set; }
        public string Color { get; set; }
        public bool ShowTagInChat { get; set; }
        public bool ShowTagInTooltip { get; set; }

        /// <summary>
        /// Empty means the tag shows its Title.
        /// </summary>
        public string CustomName { get; set; } = string.Empty;
    }
}
