namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the rules module.
    /// </summary>
    public class RulesStorage
    {
        public string FileName;
        public bool ForceAcceptRules;
        public bool ForcePassPhrase;
        public bool PreventClaiming;
        public string PassPhrase;

        /// <summary>
        /// Stored with the module, but nothing reads it.
        /// </summary>
        public bool ModuleEnabled;

        /// <summary>
        /// Arguments map one to one, in order, onto the six fields above.
        /// </summary>
        public RulesStorage(string fileName, bool forceAcceptRules, bool forcePassPhrase, bool preventClaiming, string passPhrase, bool moduleEnabled)
        {
            this.FileName = fileName;
            this.ForceAcceptRules = forceAcceptRules;
            this.ForcePassPhrase = forcePassPhrase;
            this.PreventClaiming = preventClaiming;
            this.PassPhrase = passPhrase;
            this.ModuleEnabled = moduleEnabled;
        }
    }
}
