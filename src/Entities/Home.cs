using Eco.Shared.Math;

namespace ZenteZo.Entities
{
    /// <summary>
    /// A named home location, kept in the user's own home file.
    /// </summary>
    public class Home
    {
        public string Name { get; set; }
        public Vector3 Location { get; set; }

        public Home(string name, Vector3 location)
        {
            this.Name = name;
            this.Location = location;
        }
    }
}
