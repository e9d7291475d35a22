namespace ZenteZo.Entities
{
    /// <summary>
    /// A JSON file to validate: the setting name and the full file path.
    /// </summary>
    public class JsonFile
    {
        public string Name { get; set; }
        public string FilePath { get; set; }

        public JsonFile(string name, string path)
        {
            this.Name = name;
            this.FilePath = path;
        }
    }
}
