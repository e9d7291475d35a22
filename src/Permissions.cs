/*
 * Decides who may run plugin commands and who may act on other players. A user's level comes from
 * the game's admin flag or from matching their Steam or Slg id against
 * ZenteZoPlugin.moderatorsListString. A command's level comes from the configured
 * commandsWithLevelsList. CanRunCommand compares the two levels, and CommandRejected looks the
 * command level up again to tell the player why the command was refused.
 */
using System;
using System.Linq;
using Eco.Gameplay.Players;
using Eco.Gameplay.LegislationSystem;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using Eco.Shared.Localization;
using ZenteZo.Depository;

namespace ZenteZo
{
	public class Permissions
	{
		/// <summary>
		/// NotInFile is the first member and so the default value, which GetPermissionLevelByName
		/// returns when parsing fails.
		/// </summary>
		public enum PermissionGroup
		{
			NotInFile,
			Admin,
			User,
			Moderator,
			Disabled
		}

		public PermissionGroup permission = PermissionGroup.NotInFile;

		public static bool IsModerator(User user)
		{
			if (ZenteZoPlugin.moderatorsListString.Contains(user.SteamId) || ZenteZoPlugin.moderatorsListString.Contains(user.SlgId))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Admin is checked first, so an admin who is also listed as a moderator gets Admin.
		/// </summary>
		public static PermissionGroup GetUserAuthLevel(User user)
		{
			if (UserManager.IsAdmin(user))
			{
				return PermissionGroup.Admin;
			}
			else if (IsModerator(user))
			{
				return PermissionGroup.Moderator;
			}
			else
			{
				return PermissionGroup.User;
			}
		}

		public static PermissionGroup GetCommandLevel(string command, User user)
		{
			try
			{
				// The config entry whose name equals the command, in any case, wins. When nothing
				// matches, Find returns null and the .PermissionLevel access throws, which the
				// catch turns into NotInFile.
				return ZenteZoPlugin.commandsWithLevelsList.Find(s => s.CommandName.Equals(command, StringComparison.OrdinalIgnoreCase)).PermissionLevel;
			}
			catch (Exception)
			{
				Text.WriteLine(Text.Con(user.Name, " tried to run ", command, " that was not included in the config file."), true, Log.LogType.Info);
				Text.WriteLine("It was most likely added in the recent update. Please add it manually or delete config file, so it can be regenerated at the next retsart", true, Log.LogType.Info);

				return PermissionGroup.NotInFile;
			}
		}

		public static Entities.Command GetCommandByName(string command)
		{
			try
			{
				// Find returns null when no command name matches, with case ignored.
				return ZenteZoPlugin.commandsWithLevelsList.Find(s => s.CommandName.Equals(command, StringComparison.OrdinalIgnoreCase));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static PermissionGroup GetPermissionLevelByName(string permissionLevel)
		{
			try
			{
				// Parsing ignores case, so "moderator" gives Moderator. On failure enumLevel keeps
				// the default, so "Owner" gives NotInFile. Numeric strings also parse, so "3"
				// gives Moderator.
				Enum.TryParse(permissionLevel, true, out PermissionGroup enumLevel);
				return enumLevel;
			}
			catch (Exception)
			{
				return PermissionGroup.NotInFile;
			}
		}

		/// <summary>
		/// A User-level command admits everyone, Moderator admits moderators and admins, Admin
		/// admits only admins, and Disabled or NotInFile refuse everyone. For example, a moderator
		/// running an Admin command gets false.
		/// </summary>
		public static bool CanRunCommand(User user, string command)
		{
			PermissionGroup userGroup = GetUserAuthLevel(user);
			PermissionGroup commandGroup = GetCommandLevel(command, user);

			if (commandGroup == PermissionGroup.Disabled)
			{
				return false;
			}
			else if (commandGroup == PermissionGroup.NotInFile)
			{
				return false;
			}
			else if (commandGroup == PermissionGroup.Moderator) 
			{
				if (userGroup == PermissionGroup.Moderator || userGroup == PermissionGroup.Admin)
					return true;
				else
					return false;
			}
			else if (commandGroup == PermissionGroup.Admin) 
			{
				if (userGroup == PermissionGroup.Admin)
					return true;
				else
					return false;
			}
			else if (commandGroup == PermissionGroup.User) 
			{
				return true;
			}
			
			return false;// Should never hit

		}

		public static void CommandRejected(User user, string command)
		{
			PermissionGroup commandPermissionGroup = GetCommandLevel(command, user);

			if (commandPermissionGroup == PermissionGroup.NotInFile)
			{
				Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> <color=#ff0000> Denied.</color> This command was not included in the config file.", user, true);
				Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> It usually means there was an update and config file needs to be regenerated.", user, true);
			}
			else if(!(commandPermissionGroup == PermissionGroup.Disabled))
			{
				Text.WriteLine(Text.Con(user.Name, " tried to run ", command, " while not permitted. Command rejected."), true, Log.LogType.Info);
				Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> <color=#ff0000>Denied.</color> This command can be used only by Moderators or Admins.", user, true);
			}
			else
			{
				Text.WriteLine(Text.Con(user.Name, " tried to run ", command, " while this command is disabled. Command rejected."), true, Log.LogType.Info);
				Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> <color=#ff0000>Denied.</color> This command is disabled.", user, true);
				Chat.SendPlayer("Administrators or owners of the Server can enable it.", user, true);
			}
		}

		public static void CommandAllowed(User user, string command)
		{
			Text.WriteLine(Text.Con(user.Name, " tried to run ", command, ". Command allowed."), true, Log.LogType.Info);
		}

		/// <summary>
		/// 
		/// (if target is player)
		///  - assign title - able to run command?
		///  - is moderator - able to run command?
		///  - OfflineMuted - able to run command?
		///
		/// (if target is admin)
		/// moder - each other (user and moder)
		/// admin - each other (user, moder and admin)
		/// 
		/// </summary>
		public static bool CanRunPrevention(User issuingUser, User targetUser)
		{
			// Traced: an admin issuer returns true at once. After that the issuer is not an admin,
			// so bTargetIsntAdmin is always true and both later branches reduce to bTargetIsntMod.
			// A moderator or plain user can therefore act only on a target that is neither an
			// admin nor a listed moderator, so a moderator acting on a moderator gives false.
			bool bTargetIsntMod = !targetUser.IsAdmin && !IsModerator(targetUser);
			bool bTargetIsntAdmin = !issuingUser.IsAdmin || !IsModerator(issuingUser);
			bool bIssuingIsMod = !issuingUser.IsAdmin && IsModerator(issuingUser);

			// run because issuing target is admin
			if (issuingUser.IsAdmin)
			{
				return true;
			}
			else if (bIssuingIsMod && bTargetIsntMod)
			{
				return true;
			}
			else if (bTargetIsntAdmin && bTargetIsntMod)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the game's admin flag counts here, so listed moderators get false.
		/// </summary>
		public static bool CanRunSensitiveCommand(User issuingUser)
		{
			// true if user is admin/owner of server
			if (issuingUser.IsAdmin)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
