using System.Collections.Generic;
using ZenteZo.Entities;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Storage object for the staff tags and the title tags.
    /// </summary>
    public class ChatTagsStorage
    {
        public List<ChatTagSpecial> SpecialTags = new List<ChatTagSpecial>();
        public List<ChatTag> ChatTags = new List<ChatTag>();
    }
}
