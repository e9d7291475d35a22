namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the message of the day module.
    /// </summary>
    public class MotdStorage
    {
        public bool isEnabled;
        public bool showAsPopUp;
        public bool showInChat;
        public string WindowTitle;
        public string FileName;

        /// <summary>
        /// Arguments map one to one, in order, onto the five fields above.
        /// </summary>
        public MotdStorage(bool isEnabled, bool showAsPopUp, bool showInChat, string windowTitle, string fileName)
        {
            this.isEnabled = isEnabled;
            this.showAsPopUp = showAsPopUp;
            this.showInChat = showInChat;
            this.WindowTitle = windowTitle;
            this.FileName = fileName;
        }
    }
}
