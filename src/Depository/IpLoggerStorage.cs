namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the IP logger module.
    /// </summary>
    public class IpLoggerStorage
    {
        public bool ModuleEnabled;
        public bool MakeCSVFile;
    }
}
