using ZenteZo.Depository;

namespace ZenteZo.Entities
{
    /// <summary>
    /// One chat command with its permission level, description and help tag. Kept in
    /// CommandPermissions.json, where admins may edit the level by hand.
    /// </summary>
    public class Command
    {
        public string CommandName { get; set; }
        public Permissions.PermissionGroup PermissionLevel { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Entries that leave the tag out fall under the General section of the help panel.
        /// </summary>
        public CommandDescriptions.Tag TypeTag { get; set; } = CommandDescriptions.Tag.General;
    }
}
