/*
 * Wraps a list of Command entries as PermissionLevels; the constructor's list replaces the initial
 * empty one.
 */
using ZenteZo.Entities;
using System.Collections.Generic;

namespace ZenteZo.Depository
{
    public class PermissionsStorage
    {
        public List<Command> PermissionLevels = new List<Command>();

        public PermissionsStorage(List<Command> storage)
        {
            this.PermissionLevels = storage;
        }
    }   
}
