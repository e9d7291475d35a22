namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the general settings.
    /// </summary>
    public class GeneralSettingsStorage
    {
        /// <summary>
        /// Steam ID of the server owner, or "Disabled" when no owner is set.
        /// </summary>
        public string ServerOwnerSteamID;
        public bool FadeModName;
        public bool LogChat;
        public bool RequireMintingRights;
        public bool AllowMarriages;
    }
}
