/*
 * Chat commands for the server rules: they edit and show the rules text, record which users
 * accepted the rules, list those who have not, and change the rules settings and the pass-phrase.
 * Every handler has the same shape. Permissions.CanRunCommand gates it, and then
 * Permissions.CommandAllowed or Permissions.CommandRejected is called before any work is done.
 * Settings are read from and changed on ZenteZoPlugin.rulesSettings and handed to
 * General.SetRulesSettings. Acceptances are kept in the ZenteZoPlugin.RulesAccepts store under the
 * "RulesAcceptsModule" key, and writes to it are guarded by ZenteZoPlugin.rulesAcceptsLocker.
 */
using Eco.Gameplay.Systems.Chat;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using Eco.Gameplay.Players;
using Eco.Shared.Events;
using ZenteZo.Depository;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static ZenteZo.Helpers.Players;
using static ZenteZo.Helpers.ErrorCheckers;
using General = ZenteZo.Helpers.General;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Holds no state of its own: every command is a static method, and all shared data lives on
    /// ZenteZoPlugin.
    /// </summary>
    class Rules : IChatCommandHandler
    {
        /// <summary>
        /// The whole argument string becomes the new file content, so an empty message leaves an
        /// empty rules file. The write happens only when IsValidFileTxt accepts the rules file. Any
        /// exception from the write or the reload is caught and reported to the caller through
        /// Errors.ErrorSavingData.
        /// </summary>
        [ChatCommand("welbeto-SetRules", "Sets server rules.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoSetRules(User user, string message)
        {
            string CommandName = "welbeto-SetRules";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);

                try
                {
                    // When this check fails, the else branch calls IsValidFileTxt a second time
                    // and then reports a missing file; it writes nothing.
                    if (IsValidFileTxt(ValidatablesTxts.Rules)) // if file is valid
                    {
                        // The whole message replaces the file content. The Reload that follows
                        // refreshes ZenteZoPlugin.rulesContent, which welbeto-Rules displays.
                        File.WriteAllText(Defaults.txtsDefaultPath + ZenteZoPlugin.rulesSettings.FileName, message);
                        ZenteZoPlugin.Reload();

                        Text.WriteLine(Text.Con("Successfully wrote new Rules to file", " Command issued by ", user.Name), true);
                        // messages to user
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> " +
                            $"You have <color=#FFFF00>updated</color> Rules text.", user);

                    }
                    else if (!IsValidFileTxt(ValidatablesTxts.Rules)) // if file doesnt exist, send error to user
                    {
                        Errors.ErrorFileNotExist(user, CommandName, "Rules");
                    }
                }
                catch (Exception)
                {
                    Errors.ErrorSavingData(user, CommandName);
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }

        /// <summary>
        /// Shows the cached ZenteZoPlugin.rulesContent rather than reading the file. The
        /// IsValidFileTxt check therefore only decides whether the panel opens or a missing-file
        /// error is sent.
        /// </summary>
        [ChatCommand("welbeto-Rules", "Displays current server rules.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRules(User user)
        {
            string CommandName = "welbeto-Rules";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                try
                {
                    if (IsValidFileTxt(ValidatablesTxts.Rules)) // if file is valid
                    {
                        string text = ZenteZoPlugin.rulesContent;
                        // The panel title is fixed and the body is the cached rules text, passed
                        // as it is, so any markup in the file reaches the panel.
                        user.Player.OpenInfoPanel("Server Rules", text);
                    }
                    else if (!IsValidFileTxt(ValidatablesTxts.Rules)) // if file doesnt exist, send error to user
                    {
                        Errors.ErrorFileNotExist(user, CommandName, "Rules");
                    }
                }
                catch (Exception)
                {
                    Errors.ErrorSavingData(user, CommandName);
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }


        /// <summary>
        /// The order is: stop if already accepted, then check the pass-phrase when it is enforced,
        /// then ask for confirmation, then store the user's internal ID. passPhrase defaults to
        /// null, so the command also runs with no argument, which fails the check whenever the
        /// pass-phrase is enforced.
        /// </summary>
        [ChatCommand("welbeto-RulesAccept", "Accept or Reject server rules.", ChatAuthorizationLevel.User)]
        public static async Task CommandWelbetoRulesAccept(User user, string passPhrase = null)
        {
            string CommandName = "welbeto-RulesAccept";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                // {user} is formatted through User's string conversion, so the dialog shows
                // whatever that conversion returns.
                string message = $"You need to <color=yellow>accept rules</color> to play on this server. " +
                    $"<br><color=#99ccff>Land claiming</color> is <color=red>disabled</color> until you do so. " +
                    $"<br>To review the ruleset again, select <color=green>No</color> and invoke <color=yellow>/welbeto-Rules</color> command." +
                    $"<br>  You will be signing as {user}" +
                    $"<br><br> Do you <color=yellow>accept</color> the ruleset of this server?";

                string failure = $"<color=red>Acceptance failed!</color> <br><br>In order to <color=yellow>accept</color> the rules, " +
                    $"you need to provide the <color=yellow>pass-phrase</color>. <br>It is <color=#808080>hidden</color> within text at " +
                    $"<color=yellow>/welbeto-Rules</color> and likely <color=#808080>changed perdiodically</color> by the admins.<br>" +
                    $"To invoke acceptance dialog, use command: <br><br><color=yellow> /welbeto-RulesAccept hiddenPass </color>";

                string succeeded = $"<color=green>Acceptance succeeded!</color> <br><br>You can now enjoy full server access.";
                // The check runs before the pass-phrase test, so a user who already accepted gets
                // only the "already accepted" notice, whatever phrase they type.
                bool accepted = AcceptedRules(user);

                // Starts false and changes only from the dialog answer. If the user is offline no
                // dialog opens, so the rejection branch runs and nothing is stored.
                bool choice = false;

                if (accepted)
                {
                    Chat.SendPlayerConf(user, true, "You have already accepted server rules.");
                    Text.WriteLine(Text.Con("User ", user.Name, " has already accepted rules before."), true);
                    return;
                }

                if (ZenteZoPlugin.rulesSettings.ForcePassPhrase) 
                {
                    // Equals is called on the stored phrase with OrdinalIgnoreCase. For example, a
                    // stored "Apple" matches "apple" or "APPLE". A null argument makes Equals
                    // return false, which leads to the "Wrong or empty" error, plus the failure
                    // popup if the user is online.
                    if (!ZenteZoPlugin.rulesSettings.PassPhrase.Equals(passPhrase, StringComparison.OrdinalIgnoreCase))
                    {
                        Errors.Error(user, CommandName, "Wrong or empty PassPhrase.");
                        if (IsOnline(user))
                        {
                            user.Player.PopupOKBoxLoc(Text.Localize(failure));
                        }
                        return;
                    }
                }
                else if (passPhrase != null)
                {
                    Chat.SendPlayerConf(user, true, "PassPhrase not required on this server, omitting.");
                }
                if (IsOnline(user))
                {
                    // The method suspends here until the player answers. Wrapping message as the
                    // single "{0}" argument means its text is not parsed as a format string
                    // itself.
                    choice = await user.Player.PopupConfirmBoxLoc(FormattableStringFactory.Create("{0}", message));
                }

                if (choice)
                {
                    try
                    {
                        // This is a read-modify-write of the stored module. The ID is added and
                        // the list sorted, and the list is then written back under the same key so
                        // the change is kept. It runs under one lock and adds the ID only if no
                        // earlier dialog answered Yes while this one was open.
                        lock (ZenteZoPlugin.rulesAcceptsLocker)
                        {
                            var temp = ZenteZoPlugin.RulesAccepts.Get<RulesAcceptsStorage>("RulesAcceptsModule");
                            if (!temp.AcceptedInternalIDs.Contains(ReturnInternalId(user)))
                                temp.AcceptedInternalIDs.Add(ReturnInternalId(user));
                            temp.AcceptedInternalIDs.Sort();
                            ZenteZoPlugin.RulesAccepts.Set("RulesAcceptsModule", temp);
                        }
                        // Success is reported twice: as a chat message, and as a popup when the
                        // user is still online after the await.
                        Chat.SendPlayerConf(user, true, succeeded);

                        if (IsOnline(user))
                        {
                            user.Player.PopupOKBoxLoc(Text.Localize(succeeded));
                        }

                    }
                    catch (Exception e)
                    {
                        // The exception is logged to the console under the "RulesAccepts.json"
                        // label, and the user gets a generic saving error.
                        Errors.ErrorConsoleSavingData("RulesAccepts.json", e, false);
                        Errors.ErrorSavingData(user, CommandName);
                    }
                }
                else
                {
                    // Reached when the player picks No, and also when no dialog was shown because
                    // the user was offline.
                    Chat.SendPlayerConf(user, true,
                        "Rules have been rejected. You can try accept again, when you are ready.");
                    Text.WriteLine(Text.Con("User ", user.Name, " rejected server rules for now."), true);
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }


        /// <summary>
        /// Lists every user for whom AcceptedRules is false, not only online ones. The caller gets
        /// the "all accepted" chat message only when no such user exists.
        /// </summary>
        [ChatCommand("welbeto-RulesPlayers", "List players who haven't accepted server rules.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesPlayers(User user)
        {
            string CommandName = "welbeto-RulesPlayers";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);

                // The user set is walked twice, once by Any here and again by Where below, and
                // AcceptedRules runs for each user on each pass.
                if (UserManager.Users.ToList().Any(u => AcceptedRules(u) is false))
                {
                    List<User> users = UserManager.Users.Where(u => AcceptedRules(u) is false).ToList();
                    // Names are joined with a comma and a line break. For example, users A and B
                    // give "A,<br> B", each formatted through User's string conversion.
                    string string_users = string.Join(",<br> ", users);

                    string playerLists = "<size=24>Users who <color=red> haven't</color> accepted server rules yet:<br></size>" + string_users;
                    
                    // If the caller is offline, the list is still built but nothing is shown and
                    // no message is sent.
                    if (IsOnline(user))
                    {
                        // The panel id is "zentezo" followed by the caller's name, so each caller
                        // gets an id of their own. The list is shown only if the caller is online.
                        user.Player.OpenCustomPanel("Server Rules Module", playerLists, "zentezo" + user.Name);
                    }                    
                } 
                else
                {
                    Chat.SendPlayerConf(user, true, "All players on this server have accepted the rules.");
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }

        /// <summary>
        /// Toggles ForceAcceptRules. The current value is captured in settings before any change,
        /// and the four cases are: true while set gives an already-enabled error; true while unset
        /// enables and saves; false while set disables and saves; false while unset gives an
        /// already-disabled error. Only the two changing cases call General.SetRulesSettings.
        /// </summary>
        [ChatCommand("welbeto-RulesEnforce", "Set enforce server rules acceptance to true or false.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesEnforce(User user, bool trueFalse)
        {
            string CommandName = "welbeto-RulesEnforce";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                bool settings = ZenteZoPlugin.rulesSettings.ForceAcceptRules;
                // Changes are made on the object taken from ZenteZoPlugin.rulesSettings and then
                // passed to General.SetRulesSettings to be applied.
                RulesStorage setter = ZenteZoPlugin.rulesSettings;
                if (trueFalse)
                {
                    if (settings)
                    {
                        Errors.ErrorAlreadyEnabled(user, CommandName, "Enforce Rules Acceptance");
                    }
                    else
                    {
                        setter.ForceAcceptRules = true;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully enabled Rules Enforcement", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>enabled</color> Rules Enforcement.");
                    }
                }
                else
                {
                    if (settings)
                    {
                        setter.ForceAcceptRules = false;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully disabled Rules Enforcement", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>disabled</color> Rules Enforcement.");
                    }
                    else
                    {
                        Errors.ErrorAlreadyDisabled(user, CommandName, "Enforce Rules Acceptance");
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }


        /// <summary>
        /// Same four-way toggle as the enforce command, applied to ForcePassPhrase. While it is on,
        /// welbeto-RulesAccept rejects any argument that does not match PassPhrase
        /// case-insensitively.
        /// </summary>
        [ChatCommand("welbeto-RulesForcePass", "Set Require server passphrase for rules acceptance to true or false. ", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesForcePass(User user, bool trueFalse)
        {
            string CommandName = "welbeto-RulesForcePass";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                bool settings = ZenteZoPlugin.rulesSettings.ForcePassPhrase;
                RulesStorage setter = ZenteZoPlugin.rulesSettings;
                if (trueFalse)
                {
                    if (settings)
                    {
                        Errors.ErrorAlreadyEnabled(user, CommandName, "Enforce Pass Phrase");
                    }
                    else
                    {
                        setter.ForcePassPhrase = true;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully enabled PassPhrase Enforcement", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>enabled</color> PassPhrase Enforcement.");
                    }
                }
                else
                {
                    if (settings)
                    {
                        setter.ForcePassPhrase = false;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully disabled PassPhrase", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>disabled</color> PassPhrase Enforcement.");
                    }
                    else
                    {
                        Errors.ErrorAlreadyDisabled(user, CommandName, "Enforce Pass Phrase");
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }

        /// <summary>
        /// Same four-way toggle again, applied to PreventClaiming; this file only stores the flag
        /// through General.SetRulesSettings.
        /// </summary>
        [ChatCommand("welbeto-RulesPreventClaim", "Prevent players who haven't accepted server rules from claiming land.",
            ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesPreventClaim(User user, bool trueFalse)
        {
            string CommandName = "welbeto-RulesPreventClaim";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                bool settings = ZenteZoPlugin.rulesSettings.PreventClaiming;
                RulesStorage setter = ZenteZoPlugin.rulesSettings;
                if (trueFalse)
                {
                    if (settings)
                    {
                        Errors.ErrorAlreadyEnabled(user, CommandName, "Prevent Claim");
                    }
                    else
                    {
                        setter.PreventClaiming = true;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully enabled Claim Prevention", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>enabled</color> Claim Prevention.");
                    }
                }
                else
                {
                    if (settings)
                    {
                        setter.PreventClaiming = false;
                        General.SetRulesSettings(setter, user, CommandName);
                        Text.WriteLine(Text.Con("Successfully disabled Claim prevention", " Command issued by ", user.Name), true);
                        Chat.SendPlayerConf(user, true,
                            $"You have <color=#FFFF00>disabled</color> Claim Prevention.");
                    }
                    else
                    {
                        Errors.ErrorAlreadyDisabled(user, CommandName, "Prevent Claim");
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }
        /// <summary>
        /// A new phrase is saved only after three checks pass in order: length, whitespace, then
        /// letters only. Each failure sends its own error and returns before anything is saved.
        /// </summary>
        [ChatCommand("welbeto-RulesSetPass", "Set server secret passphrase (requires string)", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesSetPass(User user, string password)
        {
            string CommandName = "welbeto-RulesSetPass";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);

                // Accepted lengths are 4 to 30 inclusive. For example, "abc" (length 3) is
                // rejected by the <= 3 test, "abcd" passes, and 31 characters are rejected.
                if (password.Length > 30 || password.Length <= 3)
                {
                    Errors.Error(user, CommandName, "PassPhrase needs to be between 3 and 30 characters");
                    return;
                }
                
                // The letters-only regex below would also reject spaces. This earlier check exists
                // so that spaces get their own error message.
                if (password.Any(x => char.IsWhiteSpace(x)))
                {
                    Errors.Error(user, CommandName, "PassPhrase cannot contain spaces.");
                    return;
                }

                // Only ASCII letters match. For example, "Harvest" passes, while "Harvest1",
                // "Ernte_2" and accented letters such as "é" fall to the letters-only error.
                if (Regex.IsMatch(password, "^[a-zA-Z]+$"))
                {
                    RulesStorage setter = ZenteZoPlugin.rulesSettings;
                    setter.PassPhrase = password;
                    General.SetRulesSettings(setter, user, CommandName);
                    // The new phrase is written in plain text to the console log and echoed back
                    // to the caller in chat.
                    Text.WriteLine(Text.Con("Successfully set new passphrase to ", password, " Command issued by ", user.Name), true);
                    Chat.SendPlayerConf(user, true,
                        $"You have set passphrase to <color=#FFFF00>{password}</color>");
                }
                else
                {
                    Errors.Error(user, CommandName, $"PassPhrase may contain only letters.");
                }

            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }

        /// <summary>
        /// Sends the stored PassPhrase in plain text to the caller only, gated by the same
        /// permission check as the other commands.
        /// </summary>
        [ChatCommand("welbeto-RulesShowPass", "Displays current passphrase set for server rules.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoRulesShowPass(User user)
        {
            string CommandName = "welbeto-RulesShowPass";
            if (Permissions.CanRunCommand(user, CommandName))
            {
                Permissions.CommandAllowed(user, CommandName);
                string mes = ZenteZoPlugin.rulesSettings.PassPhrase;
                Chat.SendPlayerConf(user, true, Text.Con("Current pass phrase is set to: <color=yellow>", mes, "</color>"));
            }
            else
            {
                Permissions.CommandRejected(user, CommandName);
            }
        }
    }
}
