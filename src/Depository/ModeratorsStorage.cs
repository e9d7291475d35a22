/*
 * Holds the moderator list as one object; the constructor replaces the initial empty list.
 */
using System.Collections.Generic;
using ZenteZo.Entities;

namespace ZenteZo.Depository
{
    public class ModeratorsStorage
    {
        public List<Moderator> Moderators = new List<Moderator>();

        public ModeratorsStorage(List<Moderator> list)
        {
            this.Moderators = list;
        }
    }
}
