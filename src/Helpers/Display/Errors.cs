/*
 * Turns plugin failures into formatted messages for the server console, the log and the in-game
 * chat of the player involved. Each specific helper builds its message text and passes it to one
 * of two core writers. Error writes to the console about a command a player ran and, if that
 * player is online, also writes to their chat. ErrorConsole writes only to the console. It can
 * optionally hold the plugin's shared console-writer lock, so that its lines stay together when
 * several threads are writing. No state is kept between calls, so the helpers can be called in any
 * order.
 */
using Eco.Core.Utils;
using Eco.Gameplay.Items;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Math;
using Eco.World;
using ZenteZo.Entities;
using ZenteZo.Helpers.Shortcuts;
using System;
using System.Linq;
using System.Threading;

namespace ZenteZo.Helpers.Display
{
	/// <summary>
	/// Has only static members and keeps no fields. Every command-level helper ends in Error, and
	/// every console-only helper ends in ErrorConsole.
	/// </summary>
	class Errors
	{
		/** 
		 * Generic error method
		 * 
		 * 
		 * @param User User - user who used the command
		 * @param string Cmd - Command that was used
		 * @param string logLine1 - String for first log line on console
		 * @param string logLine2 - String for second log line on console
		 * @param string userMsg1 - String for first user chat msg
		 * @param string userMsg2 - String for second user chat msg
		 */
		public static void Error(User user, string cmd, string logLine1 = null, string logLine2 = null, string userMsg1 = null, string userMsg2 = null)
		{
			// The console header, which names the command and user, is printed only when logLine1
			// is given. A logLine2 without a logLine1 is still printed below, but with no header.
			if (logLine1 != null)
			{
				// The header goes out at Info level and the detail lines at Error level. The
				// header dereferences user.Name, so user must not be null even when only console
				// output is wanted.
				Text.WriteLine("While executing " + cmd + " by " + user.Name + " there was an error.", true, Log.LogType.Info);
				Text.WriteLine(logLine1, true, Log.LogType.Error);
			}
			if (logLine2 != null)
			{
				Text.WriteLine(logLine2, true, Log.LogType.Error);
			}
			// Chat output is skipped entirely for offline users. Console lines above are written
			// either way, so a failure is never lost just because the player has left.
			if (Players.IsOnline(user))
			{
				if (userMsg1 != null)
				{
					Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>ERROR</color> " + userMsg1, user, true);
				}
				else
				{
					// When no separate chat text is given, the console line is reused for chat. If
					// logLine1 is also null, the player gets only the tag prefix, because string
					// concatenation treats null as empty.
					Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>ERROR</color> " + logLine1, user, true);
				}
				// userMsg2 is sent only when present. There is no fallback to logLine2, so helpers
				// that want both lines in chat pass the second line twice, once as the log line
				// and once as the user message.
				if (userMsg2 != null)
				{
					Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>ERROR</color> " + userMsg2, user, true);
				}
			}
		}

		/// <summary>
		/// With lockWriteThread set, all lines are written inside one lock on
		/// ZenteZoPlugin.threadConsoleWriterLocker. This keeps lines from other threads from
		/// landing between them. Without it, writes happen directly on the caller's thread.
		/// </summary>
		public static void ErrorConsole(string errorTextLine1, string errorTextLine2 = null, string exceptionMessage = null, bool lockWriteThread = false)
		{
			// In this branch there is no synchronization. Each of the up to three lines is a
			// separate write, so output from another thread may appear between them.
			if (!lockWriteThread) // non threaded operation
			{
				// Each line is optional. Calling with all three arguments null writes nothing.
				if (errorTextLine1 != null)
					Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.Red, errorTextLine1, Log.LogType.Error);
				if (errorTextLine2 != null)
					Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.Red, errorTextLine2, Log.LogType.Error);
				// The exception line uses White instead of Red for its second colour, and gets a
				// fixed label prefix. Example: exceptionMessage "Access denied" prints as
				// "Exception message:  Access denied".
				if (exceptionMessage != null)
					Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.White, "Exception message:  " + exceptionMessage, Log.LogType.Error);
				return;
			}
			else //threaded operation, lock required
			{
				// The lock is held across all three writes, so they come out as one block. Any
				// other code that takes the same locker waits until the block is finished.
				lock (ZenteZoPlugin.threadConsoleWriterLocker)
				{
					if (errorTextLine1 != null)
						Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.Red, errorTextLine1, Log.LogType.Error);
					if (errorTextLine2 != null)
						Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.Red, errorTextLine2, Log.LogType.Error);
					if (exceptionMessage != null)
						Text.WriteLine(true, ConsoleColor.Red, ConsoleColor.White, "Exception message:  " + exceptionMessage, Log.LogType.Error);
				}

			}
		}

		/// <summary>
		/// Like the other console helpers that take an exception, it reads ex.Message, so ex must
		/// not be null. Because lockWriteThread is left at its default, the write is
		/// unsynchronized.
		/// </summary>
		public static void ErrorConsoleChatTagsSet(Exception ex)
		{
			ErrorConsole("Unable to set chat tags.", null, ex.Message);
		}

		public static void ErrorConsoleCreateDirectory(string dirName, Exception ex)
		{
			ErrorConsole("Unable to create required folder: " + dirName, null, ex.Message);
		}

		/// <summary>
		/// Passes lockWriteThread through, so a caller on a background thread can keep its two
		/// console lines together with other locked output.
		/// </summary>
		public static void ErrorConsoleSavingData(string file,  Exception ex, bool lockWriteThread = false)
		{
			ErrorConsole("There was an error saving data to your config files: " + file, null, ex.Message, lockWriteThread);
		}

		/// <summary>
		///  We dont want console spam from all disabled modules, so this method is for that.
		/// </summary>
		public static void ErrorConsoleAllModulesDisabled(Thread thread, bool lockWriteThread = false)
		{
			// Both lines go out in one ErrorConsole call. With the lock they are written together;
			// without it they are two separate writes. A thread with no Name leaves the second
			// line ending after "Timer thread ".
			string firstText = "All timer modules are currently disabled, or thier messages list are empty.";
			string secondText = "Exiting Timer thread " + thread.Name;
			if (lockWriteThread)
			{
				ErrorConsole(firstText, secondText, null, true);
			}
			else
				ErrorConsole(firstText, secondText);
		}

		public static void ErrorConsoleStartingThread(string threadName, Exception ex, bool lockWriteThread = false)
		{
			string firstText = "There was an error when starting thread " + threadName + ". Refer to the message below for details.";
			string secondText = ex.Message;

			// The unlocked path prints the summary and exception lines only. The locked path also
			// passes the exception text as the second line, so it appears twice.
			if (!lockWriteThread)
				ErrorConsole(firstText, null, ex.Message);

			if (lockWriteThread)
				lock (ZenteZoPlugin.threadConsoleWriterLocker)
				{
					ErrorConsole(firstText, secondText, ex.Message);
				}
		}

		public static void ErrorConsoleUnableParseDateBan(TempBan tempBan)
		{
			// Prints the raw Expiration value, so the unparsable text can be seen in the log. It
			// has no exception argument and uses only the first line slot.
			ErrorConsole("Unable to parse date and time for the loaded ban type: " + tempBan.Type + " for user: " + tempBan.UserName + " date string " + tempBan.Expiration);
		}

		public static void ErrorConsoleCreateFile(string fileName, Exception ex)
		{
			ErrorConsole("Unable to create required file: " + fileName, null, ex.Message);
		}

		public static void ErrorConsoleRemoveBlacklist(string bannedUserName, Exception ex)
		{
			ErrorConsole("Unable to remove user from blacklist " + bannedUserName, null, ex.Message);
		}

		/// <summary>
		/// This and the following one-line helpers pass only logLine1. Error therefore prints the
		/// header plus that line and shows the same text in chat.
		/// </summary>
		public static void ErrorSavingData(User user, string cmd)
		{
			string logLine1 = "There was an error while saving data.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorCommandLogic(User user, string cmd)
		{
			string logLine1 = "There was an error occuring in command logic. Please report at plugin's webpage.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorAlreadyEnabled(User user, string cmd, string moduleName)
		{
			string logLine1 = moduleName + " is already enabled.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorAlreadyDisabled(User user, string cmd, string moduleName)
		{
			string logLine1 = moduleName + " is already disabled.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorBanCredits(User user, string cmd)
		{
			string logLine1 = "Please select backed currency, not personal credits.";
			string userMsg1 = "Personal credits cannot be minted, so no need to ban them.";
			// The same text is passed as both log lines, so it appears twice in the console. The
			// player sees only userMsg1.
			Error(user, cmd, logLine1, logLine1, userMsg1);
		}

		public static void ErrorMultipleCurrencies(User user, string cmd, string currency)
		{
			string logLine1 = "Currency string: " + currency + " returns multiple currencies. Use more precise name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorUserPreventedDueBan(User user, string cmd, TempBan ban)
		{
			string logLine1 = "User has an active temporary ban: " + ban.Name + " expiring in: " + ban.Expiration;
			string userMsg1 = "You are currently prevented from " + ban.Action;
			// Text.FormatTimeTimers builds the second chat line from the ban. Only the chat gets
			// the action and time lines; the console gets the ban name and raw expiration.
			string userMsg2 = Text.FormatTimeTimers(ban);

			Error(user, cmd, logLine1, null, userMsg1, userMsg2);
		}

		public static void ErrorCurrencyNotExist(User user, string cmd)
		{
			string logLine1 = "Could not find specified currency. Check currency name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorOvnerlessCurrency(User user, string cmd)
		{
			string logLine1 = "Ownerless currency or special status currency, cannot remove.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorSkillNotExist(User user, string cmd)
		{
			string logLine1 = "Could not find specified skill. Check skill name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorUserSkillUnknown(User user, string cmd, User targetUser, Type skillAsType)
		{
			// The chat text uses the skill's UILink so the player gets a clickable link. The
			// console line uses the plain DisplayName, because links mean nothing there.
			Skill skill = Skills.GetSkillFromType(skillAsType);
			// targetUser is converted here by string concatenation, while the console line uses
			// targetUser.Name.
			string userMsg1 = targetUser + " doesn't know skill " + skill.UILink();
			string logLine1 = targetUser.Name + " doesn't know skill " + skill.DisplayName;
			Error(user, cmd, logLine1, null, userMsg1);
		}

		public static void ErrorMultipleSkills(User user, string cmd, string skill)
		{
			string logLine1 = "Skill string: " + skill + " returns multiple skills. Use more precise name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorFileNotExist(User user, string cmd, string file)
		{
			string logLine1 = file + " file does not exist.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorRootSkill(User user, string cmd, Skill skill)
		{
			string logLine1 = skill.DisplayName + " is a Root Skill and cannot be altered.";
			string logLine2 = "For example: Please, use Farming instead of Farmer or Hunting instead of Hunter, etc.";
			string userMsg1 = skill.UILink() + " is a Root Skill and cannot be altered.";
			// The hint line is passed both as a log line and as the second chat line, so it
			// reaches both outputs.
			Error(user, cmd, logLine1, logLine2, userMsg1, logLine2);
		}

		public static void ErrorPlayerNotOnline(User user, string cmd)
		{
			// Error checks whether this same user is online. If the player has already left, this
			// text goes only to the console.
			string logLine1 = "Unable to kick " + user.Name + ". Player is already offline. They probably logged out themselves after seeing the popup warning.";

			Error(user, cmd, logLine1);
		}

		public static void ErrorPlotNotExists(User user, string cmd)
		{
			string logLine1 = "There is no claimed plot on your position.";

			// Passing the text as userMsg1 as well makes no change, since Error would fall back to
			// logLine1 anyway.
			Error(user, cmd, logLine1, null, logLine1);
		}

		public static void ErrorUnableClaim(User user, string cmd, Exception ex)
		{
			string logLine1 = "It wasn't possible to claim specified plot(s).";
			// The exception message is the second line in both the console and the chat, so the
			// player sees the raw failure text. The same pattern is used by the vehicle and title
			// helpers below.
			Error(user, cmd, logLine1, ex.Message, logLine1, ex.Message);

		}

		public static void ErrorUnableUnclaim(User user, string cmd, Exception ex)
		{
			string logLine1 = "It wasn't possible to unclaim specified plot(s).";
			Error(user, cmd, logLine1, ex.Message, logLine1, ex.Message);

		}

		public static void ErrorUnableUnclaimVehicles(User user, string cmd, User targetUser, Exception ex)
		{
			// The console line also receives the UILink form of the user, not the plain Name.
			string logLine1 = "There was an error when unclaiming vehicles of user " + targetUser.UILink();
			Error(user, cmd, logLine1, ex.Message, logLine1, ex.Message);

		}

		public static void ErrorUnableClaimVehicles(User user, string cmd, User targetUser, Exception ex)
		{
			string logLine1 = "There was an error when claiming vehicles for user " + targetUser.UILink();
			Error(user, cmd, logLine1, ex.Message, logLine1, ex.Message);
		}

		public static void ErrorUnableAssignTitle(User user, string cmd, User targetUser, Exception ex)
		{
			string logLine1 = "There was an error when assigning deserter title to user " + targetUser.UILink();
			Error(user, cmd, logLine1, ex.Message, logLine1, ex.Message);
		}

		public static void ErrorPlotNotContainUser(User user, string cmd, User user2)
		{
			// user2 is inserted by string concatenation, which relies on the User type's string
			// form.
			string logLine1 = "Player " + user2 + " has no rights to this deed. Nothing to remove.";
			Error(user, cmd, logLine1, null, logLine1, null);
		}

		public static void ErrorPlotHasUser(User user, string cmd, User user2)
		{
			string logLine1 = "Player " + user2 + " already exists on this deed. Nothing to add.";
			Error(user, cmd, logLine1, null, logLine1, null);
		}


		public static void ErrorMultipleTimerMsgs(User user, string cmd, string timerMsgTitle)
		{
			string logLine1 = "Timer message title string: " + timerMsgTitle + " returns multiple messages. Use more precise name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorTimerMsgNotExist(User user, string cmd)
		{
			string logLine1 = "Could not find specified timer message. Check typed message title name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorTimerMsgAlreadyExist(User user, string cmd)
		{
			string logLine1 = "This timer message already exists. Please use different title name.";
			Error(user, cmd, logLine1);
		}

		public static void ErrorTimerWrongValue(User user, string cmd, float timerValue)
		{
			// No range check happens here; the value is only printed. float.ToString() follows the
			// current culture, so for example 0.5 may print as "0,5" on some servers.
			string text = $"Wrong timer value: {timerValue.ToString()} please use values between 0.2 and 2000.";
			Error(user, cmd, text);
		}

		public static void ErrorHourWrongValue(User user, string cmd, float value)
		{
			string text = $"Wrong timer value: {value.ToString()} please use values between 0 and 23.";
			Error(user, cmd, text);
		}

		public static void ErrorMinuteWrongValue(User user, string cmd, float value)
		{
			string text = $"Wrong timer value: {value.ToString()} please use values between 0 and 59.";
			Error(user, cmd, text);
		}

		public static void ErrorHomeAlreadyExists(User user, string cmd)
		{
			string text = "Your home location is already set!";
			string text2 = "If you want to overwrite it, use <color=yellow>/welbeto-SetHome <b>true</b></color>";
			// Both lines go to the console and to chat. The rich-text color tags in text2 are
			// therefore also written to the console as literal text.
			Error(user, cmd, text, text2, text, text2);
		}

		public static void ErrorUnableIp(User user, User userToCheck, string cmd)
		{

			string text = "Unable to retrive the IP address of user " + userToCheck.Name + ". Check if the target user is still connected!";
			Error(user, cmd, text);
		}

		public static void ErrorNoIPDetails(User user, string cmd, string msgStatus, string msgBody)
		{
			string text = "There was an error retrieving detailed IP Address info.";
			string logMsg = $"Status: {msgStatus} Error Message: {msgBody}";
			// The chat version wraps the message body in italic and yellow tags. The log version
			// keeps it plain, so the console shows clean text.
			string userMsg = $"Status: {msgStatus} Error Message: <i><color=yellow>{msgBody}</color></i>";
			Error(user, cmd, text, logMsg, text, userMsg);
		}

		public static void ErrorModuleDisabled(User user, string cmd, string moduleName)
		{
			string userMsg1 = "Module <color=yellow>" + moduleName + "</color> is currently <color=red>disabled</color>";
			// The console gets a plain sentence and the chat gets a color-tagged one.
			Error(user, cmd, "Module " + moduleName + " is currently disabled", null, userMsg1);
		}

		public static void ErrorModuleListEmpty(User user, string cmd, string moduleName)
		{
			string userMsg1 = "Module <color=yellow>" + moduleName + "</color> messages list is <color=red>empty</color>";
			string userMsg2 = "Try adding messages via the command or file edit, use welbeto-reload and re-enable the module.";

			// The console line is the same text as in ErrorModuleDisabled. Only the chat lines
			// tell the empty-list case apart.
			Error(user, cmd, "Module " + moduleName + " is currently disabled", null, userMsg1, userMsg2);
		}

		public static void ErrorNoGlobalCurrency(User user, string cmd)
		{
			string userMsg1 = "To use <color=yellow>monetary cost</color> for home teleport <color=yellow>global currency</color> needs to be set on server.";
			string userMsg2 = "Global currency can be set in <color=green>Treasury</color> by the <color=yellow>World Leader</color>";

			Error(user, cmd, "There is no global currency set.", null, userMsg1, userMsg2);
		}

		public static void ErrorCannotFindVehiclesUser(User user, string cmd, User targetUser)
		{
			// A null targetUser selects the unowned-vehicle message. When targetUser is not null,
			// the plain-name text goes to the console and the UILink text goes to chat.
			if (targetUser != null)
			{
				string logLine1 = "Cannot find any vehicles belonging to user " + targetUser.UILink();
				string logLine2 = "Cannot find any vehicles belonging to user " + targetUser.Name;
				Error(user, cmd, logLine2, null, logLine1);
			}
			else
			{
				string logLine1 = "Cannot find any unowned vehicles.";
				Error(user, cmd, logLine1);
			}
		}

		public static void ErrorCannotFindVehiclesSpot(User user, string cmd, User targetUser)
		{
			string logLine1 = "Cannot find any vehicles belonging to user " + targetUser.UILink() + " on this spot. Try getting closer!";
			// This mirrors the branch above: the Name version is logged and the UILink version is
			// shown to the player.
			string logLine2 = "Cannot find any vehicles belonging to user " + targetUser.Name + " on this spot.Try getting closer!";

			Error(user, cmd, logLine2, null, logLine1);
		}

		public static void ErrorMultipleChatTags(User user, string cmd, string tagName)
		{
			Error(user, cmd, "Tag name string: " + tagName + " returns multiple tags. Use more precise name.");
		}

		public static void ErrorChatTagNotExists(User user, string cmd, string tagName)
		{
			Error(user, cmd, "Specified tag " + tagName + " does not exist.");
		}

		public static void ErrorUpdateNetFramework(User user, string cmd, Exception ex)
		{
			// The exception message is appended to the first line, and the second line is sent to
			// both console and chat.
			string text = "Unable to obtain rubble due to missing method in Net Framework " + ex.Message;
			string text2 = "You need to update Net Framework 4.7.2, link: http://go.microsoft.com/fwlink/?linkid=863262";
			Error(user, cmd, text, text2, text, text2);
		}

		public static void ErrorConsoleUnableToAddTag(string tagName, Exception ex)
		{
			ErrorConsole("Unable to add Tag " + tagName, null, ex.Message);
		}

		public static void ErrorConsoleUnableObjectAsTitle( Exception ex) 
		{
			ErrorConsole("Unable to get object as Title", null, ex.Message);
		}

		public static void ErrorConsoleUnableEditMintStatus(Exception ex)
		{
			ErrorConsole("Unable to edit Mint's status page.", null, ex.Message);
		}

		public static void ErrorConsoleTagIsRestricted(string name)
		{
			ErrorConsole("Cannot create tag " + name + " this name is restricted for special tags.");
		}

		public static void ErrorConsoleTitleNameIsRestricted(string name)
		{
			// These are two separate ErrorConsole calls without the lock. Each call is one line,
			// and another thread's output may fall between them.
			ErrorConsole(name + " cannot be used as title name. It is a special tag or part of it.");
			ErrorConsole("This rule applies to names like Admin, Administrator, Moderator, Server Owner.");
		}

		public static void ErrorConsoleWrongColorValue(string colorCategory, string wrongValue)
		{
			string firstLine = "Color value " + wrongValue + " set for " + colorCategory + " is not valid. Default color will be used.";
			// Both lines are written in one unlocked call, as the first and second error lines.
			string secondLine = "Make sure you either use HEX color code or one of the 16 avaliable color names.";

			ErrorConsole(firstLine, secondLine);
		}

		public static void ErrorConsoleTagCustomNameShort(ChatTagSpecial tag, string name)
		{
			string tagName = name; //so that the line won't be so long

			// Reports the three-character minimum for a special tag's custom name. No length check
			// is done here.
			ErrorConsole("Custom name " + tagName + " for Special Tag " + tag.Title + " is too short!", "It must contain at least three characters. Reverting to default name.");
		}

		public static void ErrorAlreadyMarried(User user, string cmd, User targetUser)
		{
			// This and the next two helpers follow the same split: the console gets the plain Name
			// and the chat gets the UILink. A null targetUser would throw before Error is reached.
			Error(user, cmd, targetUser.Name + " is already married!", null, targetUser.UILink() + " is already married!");
		}

		public static void ErrorNotMarried(User user, string cmd, User targetUser)
		{
			Error(user, cmd, targetUser.Name + " is not married!", null, targetUser.UILink() + " is not married!");
		}

		public static void ErrorMarriagesModuleDisabled(User user, string cmd)
		{
			Error(user, cmd, "Marriages module is disabled.");
		}

	}
}
