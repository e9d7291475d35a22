/*
 * Harmony patches, switched on by ApplyPatches, that change how the game handles chat commands,
 * chat messages, user tooltips, titles and mints. The command prefix splits the argument text,
 * converts each piece to the command's parameter types and runs the command itself on a pool
 * thread, so the game's own parser never runs. Other prefixes put chat tags in front of the sender
 * and into the reputation tooltip, and rebuild the status tooltip of married users. Title
 * postfixes keep ZenteZoPlugin.titlesList and the chat tags in step with added, renamed and
 * removed titles, and the mint patches gate minting on ZenteZoPlugin.mintingRightsRequired while
 * writing a rights line into the mint's status list.
 */
using Eco.Core.Utils;
using Eco.Gameplay.Components;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Mods.TechTree;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Operations.Models;
using Eco.Shared.Services;
using Eco.Shared.Utils;
using Eco.Simulation.Time;
using HarmonyLib;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Errors = ZenteZo.Helpers.Display.Errors;
using Text = ZenteZo.Helpers.Shortcuts.Text;
using General = ZenteZo.Helpers.Display.General;


namespace ZenteZo.WelbetoHarmony
{
    internal class Patches
    {
        /// <summary>
        /// No patch in this class takes effect until this runs; PatchAll finds every
        /// HarmonyPatch-attributed class in this assembly, nested ones included, and applies them
        /// under the one Harmony id.
        /// </summary>
        public static void ApplyPatches()
        {
            var harmony = new Harmony("com.eco.mods.zentezo");
            harmony.PatchAll(Assembly.GetExecutingAssembly());
        }

        //Needed to be able to use commands that don't fit eco's required string formats.
        [HarmonyPatch(typeof(ChatManager), "Obj")]
        [HarmonyPatch(nameof(ChatManager.InvokeCommand))]
        internal class InvokeCommand
        {
            /// <summary>
            /// Every path returns false, which skips the game's InvokeCommand, so parsing, error
            /// messages, help and the call itself all happen here.
            /// </summary>
            [HarmonyPrefix]
            private static bool Prefix(ref ChatManager __instance, string commandName, MethodInfo method, string args, User user, INetObject target)
            {
                // Splits on commas that have an even number of double quotes after them, that is
                // commas outside quoted text, and the quotes stay in the pieces. For example a,
                // "b, c", d gives a, "b, c" and d after trimming. An empty args string gives one
                // empty piece.
                Regex regex = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
                string[] array = (from x in regex.Split(args)
                                  select x.Trim()).ToArray();
                ParameterInfo[] parameters = method.GetParameters();
                List<object> list = new List<object>();
                // num counts pieces consumed and i counts parameters; they drift apart because
                // some parameters are filled without using a piece. Pieces left over after the
                // last parameter are ignored.
                int num = 0;
                for (int i = 0; i < parameters.Length; i++)
                {
                    ParameterInfo parameterInfo = parameters[i];
                    Type parameterType = parameterInfo.ParameterType;
                    // Once the pieces run out, each remaining parameter takes its default value;
                    // the first one without a default ends the command with an error and the help
                    // text.
                    if (num >= array.Length)
                    {
                        if (parameterInfo.HasDefaultValue)
                        {
                            list.Add(parameterInfo.DefaultValue);
                            continue;
                        }
                        user.Player.SendTemporaryError(Localizer.Do($"No value assigned to the property '{Localizer.DoStr(parameterInfo.Name)}'"));
                        __instance.ShowHelp(commandName, user);
                        return false;
                    }
                    try
                    {
                        // An empty piece stands for the default when there is one and still uses
                        // up its slot; for example a,,c gives the second parameter its default.
                        if ((string.IsNullOrEmpty(array[num]) && parameterInfo.HasDefaultValue))
                        {
                            list.Add(parameterInfo.DefaultValue);
                        }
                        else
                        {
                            // A lone ? piece shows help instead of running the command, whatever
                            // the parameter type.
                            if (array[num].Trim(' ').Equals("?"))
                            {
                                __instance.ShowHelp(commandName, user);
                                return false;
                            }
                            // A User in the first position is the caller and an INetObject is the
                            // target; both are filled without using a piece, since continue skips
                            // the num increment.
                            if (parameterType == typeof(User) && i == 0)
                            {
                                list.Add(user);
                                continue;
                            }
                            if (parameterType == typeof(INetObject))
                            {
                                list.Add(target);
                                continue;
                            }
                            if (parameterType.DerivesFrom<IHasID>())
                            {
                                IRegistrar registrar = IDExtensions.TypeToRegistrar[parameterType];
                                IHasID hasID = null;
                                string text = array[num];
                                int result;
                                // Registered types are looked up by numeric id first and then by
                                // name, so a piece such as 12 finds id 12 when it exists, and
                                // otherwise the object named 12.
                                if (int.TryParse(text, out result))
                                {
                                    hasID = registrar.IdRegistrar.GetOrDefault(result);
                                }
                                if (hasID == null)
                                {
                                    hasID = registrar.GetByName(text);
                                }
                                // A null is added here even when the lookup fails; a user
                                // found by the fallback then takes its slot.
                                list.Add(hasID);
                                // When the registry finds nothing, the piece is tried as a user id
                                // if numeric, else as a user name, and that user replaces the null
                                // added above.
                                if (hasID == null)
                                {
                                    int result2;
                                    User user2 = (int.TryParse(array[num], out result2)) ? UserManager.FindUserByID(result2) : UserManager.FindUserByName(array[num]);
                                    list[list.Count - 1] = user2;
                                    // A user where another type is wanted counts as not found.
                                    if (!parameterType.IsInstanceOfType(user2))
                                    {
                                        user.Player.SendTemporaryError(Localizer.Do($"Could not find {registrar.StoredTypeName} with name or ID '{array[num]}'"));
                                        __instance.ShowHelp(commandName, user);
                                        return false;
                                    }
                                }
                            }
                            else if (parameterType == typeof(int))
                            {
                                // Integers parse with the server's current culture, while floats
                                // use the invariant culture with any number style, so 1.5 parses
                                // the same on every server.
                                if (!int.TryParse(array[num], out var result3))
                                {
                                    throw new FormatException();
                                }
                                list.Add(result3);
                            }
                            else if (parameterType == typeof(float))
                            {
                                if (!float.TryParse(array[num], NumberStyles.Any, CultureInfo.InvariantCulture, out var result4))
                                {
                                    throw new FormatException();
                                }
                                list.Add(result4);
                            }
                            else if (parameterType == typeof(string))
                            {
                                // Strings keep any quotes left by the split, and an empty piece is
                                // rejected as a format error.
                                string text2 = array[num];
                                if (string.IsNullOrEmpty(text2))
                                {
                                    throw new FormatException();
                                }
                                list.Add(text2);
                            }
                            else
                            {
                                // Any other parameter type raises ArgumentException, which is
                                // reported below without showing help.
                                if (!(parameterType == typeof(bool)))
                                {
                                    throw new ArgumentException(string.Format("The parameter type {0} is not valid", parameterType));
                                }
                                string text3 = array[num];
                                // Booleans accept an integer, nonzero meaning true, or true and
                                // false in any case; for example 0 gives false and 2 gives true.
                                if (int.TryParse(text3, out var result5))
                                {
                                    list.Add(result5 != 0);
                                }
                                else if (text3.CompareCaseInsensitive("true") == 0)
                                {
                                    list.Add(item: true);
                                }
                                else
                                {
                                    if (!(text3.CompareCaseInsensitive("false") == 0))
                                    {
                                        throw new FormatException();
                                    }
                                    list.Add(item: false);
                                }
                            }
                        }
                        // Reached only when a piece was used, including an empty one that stood
                        // for a default.
                        num++;
                    }
                    catch (FormatException)
                    {
                        // The message names the piece at num, the one that failed to convert.
                        user.Player.SendTemporaryError(Localizer.Do($"Value '{array[num]}' is not valid for property '{Localizer.DoStr(parameterInfo.Name)}'"));
                        __instance.ShowHelp(commandName, user);
                        return false;
                    }
                    catch (ArgumentException)
                    {
                        user.Player.SendTemporaryError(Localizer.Do($"Could not parse string \"{array[num]}\" into {parameterType}"));
                        return false;
                    }
                }
                // The command runs on a pool thread and the prefix returns false, so the game's
                // own InvokeCommand never runs. An exception from the command, or from the task
                // of an async command, is reported to the user and the log.
                Task.Run(async delegate
                {
                    try
                    {
                        // Invoke gets no instance, so the command method is called as a static
                        // method; a Task result is awaited and any other result is dropped.
                        if (method.Invoke(null, list.ToArray()) is Task task)
                            await task;
                    }
                    catch (Exception)
                    {
                        Errors.ErrorCommandLogic(user, commandName);
                    }
                });
                return false;
            }
        }

        [HarmonyPatch(typeof(ChatManager), "Obj")]
        [HarmonyPatch(nameof(ChatManager.ProcessMessage))]
        internal class ProcessMessagePatch
        {
            /// <summary>
            /// Runs before the game processes a chat message and always lets it go on, now with the
            /// sender's chat tags in front of the sender link. A sender not found by name, or a
            /// message without a sender link, passes through unchanged.
            /// </summary>
            [HarmonyPrefix]
            static bool Prefix(ref ChatMessage msg)
            {
                if (msg != null && msg.Sender != null && msg.SenderUILink != null)
                {
                    string _oldSender = msg.SenderUILink;
                    var senderUser = UserManager.FindUserByName(msg.Sender);
                    if (senderUser != null)
                    {
                        string formattedTags = General.FormatChatTags(senderUser, true, false);
                        msg.SenderUILink = formattedTags + _oldSender;
                    }
                }

                return true;
            }
        }

        //==============
        //
        //Reputation Sync
        //
        //==============

        [HarmonyPatch(typeof(User))]
        [HarmonyPatch(nameof(User.Reputation), MethodType.Getter)]
        internal class PatchUserTitles
        {
            /// <summary>
            /// Replaces the Reputation getter's text with the user's chat tags, a line break and a
            /// reputation line whenever FormatChatTags returns text; in every other case, including
            /// a null user or name, the game's getter runs as usual.
            /// </summary>
            [HarmonyPrefix]
            static bool Prefix(ref string __result, User __instance)
            {
                if (__instance != null)
                {
                    if (__instance.Name != null)
                    {
                        string formattedTags = General.FormatChatTags(__instance, false, true);
                        if (formattedTags != null)
                        {
                            Reputation reputation = ReputationManager.Obj.Rep(__instance.Name, true);
                            string reputationLine = (string)Localizer.Do($"Reputation: {reputation.UILink()} ({reputation.CachedTotalReputation})");
                            __result = formattedTags + "<br>" + reputationLine;
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        //==============
        //
        //Marriage Sync
        //
        //==============
        [HarmonyPatch(typeof(User))]
        [HarmonyPatch(nameof(User.TooltipStatus), MethodType.Getter)]
        internal class PatchUserMarriages
        {
            /// <summary>
            /// For married users the status tooltip is built here, keeping a logged-in or
            /// logged-out line and adding the partner's link; unmarried users, a missing marriage
            /// record or a missing name fall back to the game's getter.
            /// </summary>
            [HarmonyPrefix]
            static bool Prefix(ref string __result, User __instance)
            {
                if (__instance != null)
                {
                    if (__instance.Name != null)
                    {
                        if (GameplayHelper.IsMarried(__instance))
                        {
                            Marriage marriageToUpdate = GameplayHelper.GetMarriage(__instance);
                            if (marriageToUpdate != null)
                            {
                                int married;
                                // Couple holds the two user ids, and the partner is whichever id
                                // is not this user's. For a couple of 5 and 9 seen from user 9,
                                // married is 5.
                                if (marriageToUpdate.Couple.Key == __instance.Id)
                                {
                                    married = marriageToUpdate.Couple.Value;
                                }
                                else
                                {
                                    married = marriageToUpdate.Couple.Key;
                                }

                                string statusLine = Text.Con("<br><br><size=20><color=yellow>", "Married to: ", UserManager.FindUserByID(married).UILink(), "</size>");
                                // The logout gap is the current world seconds minus the logout
                                // time, formatted as a span.
                                string status = __instance.LoggedIn ? (string)Localizer.Do($"Logged in. Located at {new Vector3Tooltip(__instance.Position).UILink()}") : (string)Localizer.Do($"Logged out. Last online {TimeFormatter.FormatSpan(WorldTime.Seconds - __instance.LogoutTime, false, true)} ago");
                                string prefix = status + statusLine;
                                __result = prefix;
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        [HarmonyPatch(typeof(TitleManager))]
        [HarmonyPatch(nameof(TitleManager.OnTitleAdded))]
        internal class OnTitleAdded
        {
            /// <summary>
            /// Runs after the game adds a title. The as cast leaves titleAdded null for anything
            /// that is not a Title, and such objects are ignored. An added title goes into
            /// titlesList and gets a chat tag; a failure is logged only when the title has a name.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(object obj)
            {
                /*
                 * Steps to #addTitle and add new title to the title system.
                 * - TitleManager Post Fix this method
                 * - In Post Fix method get type from first param object and make sure its an instance of Title.cs
                 * - Add it to the titleTagsList so it can be used for the tags system
                 */
                Title titleAdded = null;
                try
                {
                    titleAdded = (obj as Title);
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsoleUnableObjectAsTitle(ex);
                }

                if (titleAdded != null)
                {
                    try
                    {
                        ZenteZoPlugin.titlesList.Add(titleAdded);
                        ChatTagsHelper.AddChatTag(titleAdded);
                    }
                    catch (Exception ex)
                    {
                        if (titleAdded.Name != null)
                        {
                            Errors.ErrorConsoleUnableToAddTag(titleAdded.Name, ex);
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Title))]
        [HarmonyPatch(nameof(Title.SetName))]
        internal class OnTitleChanged
        {
            /// <summary>
            /// Returning false skips SetName, so the title keeps its old name when newName is a
            /// restricted tag. The player and the console are told only when a player with a user
            /// is given, but the rename is blocked either way.
            /// </summary>
            [HarmonyPrefix]
            private static bool Prefix(Title __instance, Player player, string newName)
            {
                //This will check if a new title name input from the chat command will conflict with restricted special titles.
                //It checks if newName matches a restricted special tag. If so it raises an error.
                if (__instance != null && newName != null)
                {
                    if (ChatTagsHelper.TagIsRestricted(newName))
                    {
                        if (player != null && player.User != null)
                        {
                            Errors
                                .Error(player
                                .User, "Create Title", null, null, Text.Con(
                                    newName, " cannot be used or contained within a title as it is a special tag."));
                            Errors
                                .ErrorConsoleTitleNameIsRestricted(newName);
                        }

                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Harmony runs this postfix after SetName, also when the prefix skipped it, so the
            /// check uses the title's current name. A title whose current name is restricted is not
            /// added again.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(Title __instance)
            {
                if (__instance != null)
                {
                    Title titleChanged = null;
                    try
                    {
                        titleChanged = __instance;
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleUnableObjectAsTitle(ex);
                    }

                    try
                    {
                        if (!ChatTagsHelper.TagIsRestricted(__instance.Name))
                        {
                            // In case title BBcode param was added to edit of name, the following removes ability for ppl to add unused special title tags, but keeps existing special titles
                            ZenteZoPlugin.titlesList.Add(titleChanged);
                            ChatTagsHelper.AddChatTag(titleChanged);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (titleChanged.Name != null)
                        {
                            Errors.ErrorConsole("Unable to rename title.", null, ex.Message);
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(TitleManager))]
        [HarmonyPatch(nameof(TitleManager.TryRemove))]
        internal class OnTitleRemove
        {
            /// <summary>
            /// Acts only when TryRemove reports success, then drops the title from titlesList along
            /// with its chat tag; an object that is not a Title is ignored.
            /// </summary>
            [HarmonyPostfix]
            private static void Postfix(bool __result, object obj)
            {
                /*
                 * This will check to see if the proper return bool has been given, and use that as criteria to
                 * continue further down the chain of an already removed title being removed. This also removes
                 * unstable instances that link up to nothing causing an exception.
                 */
                if (__result == true)
                {
                    Title titleToRemove = null;
                    try
                    {
                        titleToRemove = (obj as Title);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleUnableObjectAsTitle(ex);
                    }

                    if (titleToRemove != null)
                    {
                        try
                        {
                            ZenteZoPlugin.titlesList.Remove(titleToRemove);
                            ChatTagsHelper.TryRemoveChatTag(titleToRemove);
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorConsole("Unable to remove the title", null, ex.Message);
                        }
                    }
                }
            }
        }

        //===================
        //
        //Mint Component
        //
        //===================

        [HarmonyPatch(typeof(MintComponent))]
        [HarmonyPatch(nameof(MintComponent.CheckStatus))]
        internal class PatchCheckStatusMint
        {
            /// <summary>
            /// The prefix's return value and __result are the same. A user allowed to mint lets the
            /// game's own CheckStatus run and set the final result, while a user who lacks required
            /// rights gets false and the game's check is skipped. The mint's rights line is
            /// refreshed first in both cases; a missing player or user leaves everything to the
            /// game.
            /// </summary>
            [HarmonyPrefix]
            static bool Prefix(ref bool __result, ref Player player, MintComponent __instance)
            {
                if (player != null && player.User != null)
                {
                    bool bypass = ReplaceMintStatusResult(player.User);
                    SetCheckMintStatuses(__instance.Parent, player.User);
                    __result = bypass;
                    return (bypass);
                }
                else
                {
                    return true;
                }
            }

            /// <summary>
            /// Removes every status whose message contains msg. The matches are copied into a
            /// separate set first, so the status set is not changed while it is being walked.
            /// </summary>
            private static void DeleteExistingStatus(string msg, ControllerHashSet<StatusElement> statusesHashset)
            {
                if (statusesHashset.Any(s => s.Message != null && s.Message.Contains(msg)))
                {
                    HashSet<StatusElement> statusHashSetToDelete = statusesHashset.Where(s => s.Message != null && s.Message.Contains(msg)).ToHashSet();
                    foreach (StatusElement elementToRemove in statusHashSetToDelete)
                    {
                        statusesHashset.Remove(elementToRemove);
                    }
                }
            }

            /// <summary>
            /// The old minting-rights lines are deleted before the new element gets its text, so
            /// the new element survives the delete. enabledDisabled is passed on as the status
            /// flag.
            /// </summary>
            private static void UpdateExistingStatuses(string newStatus, bool enabledDisabled, StatusElement statusElement, ControllerHashSet<StatusElement> statusElements)
            {
                DeleteExistingStatus("minting rights", statusElements);
                statusElement.SetStatusMessage(enabledDisabled, newStatus);
            }

            [HarmonyPatch(typeof(WorldObject))]
            [HarmonyPatch(nameof(WorldObject.OnActInteract))]
            internal class OnActIntUpdate
            {
                /// <summary>
                /// Any interaction with a mint refreshes the rights line for the acting user, with
                /// showFeedback off so no messages are sent.
                /// </summary>
                [HarmonyPostfix]
                static void Postfix(WorldObject __instance, InteractionContext context)
                {
                    if ((__instance is MintObject) && (context != null && context.Player != null && context.Player.User != null))
                    {
                        PatchCheckStatusMint.SetCheckMintStatuses(__instance, context.Player.User, false);
                    }
                }
            }

            /// <summary>
            /// Picks the status line from the mint's enabled flag, the plugin flag and the user's
            /// rights, and returns false only when rights are required and missing. For example, an
            /// enabled mint with rights not required shows the has-rights line and returns true. A
            /// disabled mint tells an online user it is disabled and, if the user also lacks
            /// required rights, shows the denied line and returns false.
            /// </summary>
            private static bool SetCheckMintStatuses(WorldObject worldObject, User user, bool showFeedback=true)
            {
                User userToCheck = user;
                string hasMintingRights = ZenteZo.Helpers.Shortcuts.Text.Con("User ", userToCheck.UILink(), " <color=green>has</color> <color=yellow>minting rights</color>.");
                string doesNotHaveMintingRights = ZenteZo.Helpers.Shortcuts.Text.Con("User ", userToCheck.UILink(), " <color=red>DOES NOT</color> have <color=yellow>minting rights</color>.");
                // Both calls expect the mint to carry a StatusComponent.
                ControllerHashSet<StatusElement> statusesHashset = worldObject.GetComponent<StatusComponent>().Statuses;
                // A new status element is created on every call, and the old one goes away only
                // through the text match in UpdateExistingStatuses; one left without a message
                // is removed.
                StatusElement statusElement = worldObject.GetComponent<StatusComponent>().CreateStatusElement();
                bool mintObjectEnabled = worldObject.Enabled;
                bool mintHasAccess = Helpers.Players.HasMintingRights(userToCheck);
                bool requiredMintRights = ZenteZoPlugin.mintingRightsRequired;

                if (mintObjectEnabled && requiredMintRights && mintHasAccess)
                {
                    try
                    {
                        UpdateExistingStatuses(hasMintingRights, true, statusElement, statusesHashset);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleUnableEditMintStatus(ex);
                    }
                    return true;
                }
                if((mintObjectEnabled) && (!requiredMintRights))
                {
                    try
                    {
                        UpdateExistingStatuses(hasMintingRights, true, statusElement, statusesHashset);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleUnableEditMintStatus(ex);
                    }
                    return true;
                }
                if ((!mintObjectEnabled) || (requiredMintRights && !mintHasAccess))
                {
                    if(!mintObjectEnabled)
                    {
                        // The disabled notice goes only to an online user, and only when feedback
                        // is on.
                        if (showFeedback && userToCheck != null && Helpers.Players.IsOnline(userToCheck))
                        {
                            userToCheck.Player.SendTemporaryError(Localizer.DoStr($"This mint is currently disabled, check status for details."));
                        }
                    }
                    if(requiredMintRights && !mintHasAccess)
                    {
                        try
                        {
                            // The denied line replaces any earlier rights line; the error to the
                            // user is sent only with feedback on.
                            UpdateExistingStatuses(doesNotHaveMintingRights, false, statusElement, statusesHashset);
                            if (userToCheck != null && showFeedback == true)
                            {

                                Errors.Error(userToCheck.Player.User, "Mint Currency", "Player does not have minting rights!");
                            }
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorConsoleUnableEditMintStatus(ex);
                        }
                        return false;
                    }
                    // A disabled mint with no rights problem gets no new line: the fresh element
                    // is removed and the earlier lines stay.
                    statusesHashset.Remove(statusElement);
                    return true;
                }
                return true;
            }

            /// <summary>
            /// Yields false only when the plugin requires minting rights and the user lacks them;
            /// otherwise true, which leaves the decision to the game's own check.
            /// </summary>
            static private bool ReplaceMintStatusResult(User targetUser)
            {
                if (ZenteZoPlugin.mintingRightsRequired && !Helpers.Players.HasMintingRights(targetUser))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
    }


}
