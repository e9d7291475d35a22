/*
 * Holds a single file name, set through the constructor.
 */
namespace ZenteZo.Depository
{
    public class ServerChangelogStorage
    {
        public string FileName;

        public ServerChangelogStorage(string file)
        {
            this.FileName = file;
        }
    }
}
