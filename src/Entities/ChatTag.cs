using System.Linq;
using System.Runtime.Serialization;
using Eco.Gameplay.LegislationSystem.Titles;

namespace ZenteZo.Entities
{
    /// <summary>
    /// Chat and tooltip tag shown for the holders of an Eco title of the same name.
    /// </summary>
    public class ChatTag
    {
        public string Title { get; set; }

        /// <summary>
        /// HTML colour; white until set.
        /// </summary>
        public string Color { get; set; } = "#FFFFFF";
        public bool ShowTagInChat { get; set; }
        public bool ShowTagInTooltip { get; set; }

        /// <summary>
        /// The Eco title whose name equals Title, or null when there is none.
        /// </summary>
        [IgnoreDataMember]
        public Title AttachedTitle => TitleManager.Obj.Titles?.Values.FirstOrDefault(t => t.Name == Title);
    }
}
