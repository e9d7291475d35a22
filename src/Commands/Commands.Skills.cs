/*
 * Chat commands that let a permitted user change another user's experience, skill levels, talents
 * and specialty points. Every command first calls Permissions.CanRunCommand, then either records
 * the call with CommandAllowed before changing anything or ends with CommandRejected. Commands
 * that take a skill name normalise it with FormatSkillName and go on only when exactly one skill
 * matches. Commands that lower progress clear talents, refresh the skillset, fire OnSkillsChanged
 * and then await WaitKickUserAsync so the target rejoins with an updated UI, while raises and
 * point grants only send messages. The issuer always gets feedback, and the target only when
 * online.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using System;
using System.Linq;
using System.Threading.Tasks;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.Commands
{
    // Commands dedicated to managing player skills.
    internal class Skills : IChatCommandHandler
    {
        /// <summary>
        /// Both branches clear skills and talents and end with a kick. The flag only chooses
        /// whether scroll-learned skill types are learned again afterwards or the character is
        /// wiped back to defaults.
        /// </summary>
        [ChatCommand("welbeto-ResetPlayer", "Resets progression and/or refunds specialty points. Causes brief kick.")]
        public static async Task CommandWelbetoRefundSpecialtyPointsAsync(User user, User targetUser, bool refundPoints)
        {
            // The same string is used for the permission check and for the error and rejection
            // messages, so it has to match the ChatCommand name above.
            string command = "welbeto-ResetPlayer";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);

                // One catch covers the whole reset, including the awaited kick, so any failure
                // partway through reaches the issuer as the same generic name-check message.
                try
                {
                    // These references are read before anything is cleared and used again later,
                    // for example for the RefreshSkills call after Clear.
                    var skillset = targetUser.Skillset;
                    var talents = targetUser.Talentset;

                    // Full wipe
                    if (!refundPoints)
                    {
                        // Removes our Root Miner level 1 ability.
                        // Checks for leveling in skill is handled in the method.
                        if (talents.HasTalent("MiningSweepingHandsTalent"))
                        {
                            // This runs before the talents are cleared below, while HasTalent can
                            // still see the talent on the user.
                            Helpers.Skills.OnPickupObjectClear(targetUser);
                        }

                        // Next we clear the user skillset and talents
                        targetUser.Skillset.Clear();
                        // Clearing the talent collection directly leaves the skillset untouched,
                        // so both collections have to be cleared to get a full wipe.
                        targetUser.Talentset.Talents.Clear();

                        // Remove exp
                        float exp = targetUser.XP;
                        // Passing the negated current XP cancels it out. For example, XP 120
                        // becomes AddExperience(-120).
                        targetUser.AddExperience(-exp);

                        // Clear Spec points
                        targetUser.SpecialtyPoints = 0;
                        // Setting the field alone is not enough; Changed raises a property-change
                        // notification named "SpecialtyPoints" so the new value is sent out.
                        targetUser.Changed(nameof(targetUser.SpecialtyPoints));

                        // The defaults are added back only after the clear, so the wiped user
                        // still ends up with the starting skill set and rebuilt stats.
                        Eco.ModKit.Statics.StaticModPlayer.AddDefaultSkills(targetUser);
                        Eco.ModKit.Statics.StaticModPlayer.BuildUserStats(targetUser);

                        // Refresh skillset.
                        skillset.RefreshSkills();
                        // OnSkillsChanged is a static event, so every listener hears it, not just
                        // listeners for this user.
                        Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                        // Grant user 3 exp so the UI updates.
                        targetUser.AddExperience(3);
                        // This uses the literal name "XP" rather than nameof, and it has to match
                        // the User property name for the notification to reach the client.
                        targetUser.Changed("XP");

                        // The issuer is told about the kick before it happens because the awaited
                        // kick is the last step.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> You have reset {targetUser} " + $"character to the starting state.", user);
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Character <b>progress <color=#FFFF00>WON'T</color> be retained</b> " + $"and <b>Spec points <color=#FFFF00>WON'T</color> be</b> refunded.", user);
                        // This message goes out whether or not the target is online, but the
                        // wording sent to the target is gated below.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Selected player will be kicked for UI update.", user);

                        // Send confirmation message to user and kick - UI update.
                        if (Players.IsOnline(targetUser))
                        {
                            // The target is only messaged when online; the kick below is attempted
                            // in either case.
                            Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color>  User {user.Name} has reset your character to the starting state.", targetUser);
                            Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Character <b>progress <color=#FFFF00>WON'T</color> be retained</b> " + $"and <b>Spec points <color=#FFFF00>WON'T</color> be</b> refunded.", targetUser);
                        }
                        // The early return stops the code from falling into the refund branch; the
                        // if/else structure already does this, so the return is only explicit.
                        await Players.WaitKickUserAsync(user, targetUser, "character reset.");
                        return;
                    }
                    else
                    {
                        // The query keeps skills with Level 0 or higher whose tree needs a scroll.
                        // It collects them before Clear below, which would otherwise drop them
                        // from Skillset.Skills.
                        var userSkill = (from x in targetUser.Skillset.Skills where x.Level >= 0 where x.SkillTree.RequiresScroll select x).ToList();

                        // Only the Type of each skill is kept, because the Skill instances are
                        // removed by the clear and LearnSkill further down takes a type.
                        var skillsAsType = new System.Collections.Generic.List<Type>();

                        // For example, two matching scroll skills give a two-element type list to
                        // learn back after the defaults are restored.
                        userSkill.ForEach(z => skillsAsType.Add(z.Type));

                        // Removes our Root Miner level 1 ability.
                        // Checks for leveling in skill is handled in the method.
                        if (talents.HasTalent("MiningSweepingHandsTalent"))
                        {
                            // This follows the same rule as the full-wipe branch: it must run
                            // while the talent is still present, before the clear.
                            Helpers.Skills.OnPickupObjectClear(targetUser);
                        }

                        // Next we clear the user skillset and talents
                        targetUser.Skillset.Clear();
                        // Talents are wiped here too, so the player chooses talents again after
                        // the kick.
                        targetUser.Talentset.Talents.Clear();

                        // Refresh the skillset.
                        skillset.RefreshSkills();
                        // The refresh and event happen before the defaults are added; after the
                        // relearn below no further refresh is made before the kick.
                        Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                        // And add defaults - Skill Scroll.
                        Eco.ModKit.Statics.StaticModPlayer.AddDefaultSkills(targetUser);
                        // This order matters: defaults and stats are rebuilt first, and the
                        // captured scroll skills are learned on top of them.
                        Eco.ModKit.Statics.StaticModPlayer.BuildUserStats(targetUser);

                        // Learn back contents of the user skillset.
                        skillsAsType.ForEach(y => targetUser.Skillset.LearnSkill(y));

                        // Send confirmation message to user and kick - UI update.                       
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> You have reset {targetUser} " + $"character to the starting state.", user);
                        // The issuer text for this branch differs from the full wipe only in the
                        // WILL wording.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Character <b>progress <color=#FFFF00>WILL</color> be retained</b> " + $"and <b>Spec points <color=#FFFF00>will</color> be</b> refunded.", user);
                        // The kick is announced to the issuer before the target is notified and
                        // disconnected.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Selected player will be kicked for UI update.", user);

                        // Offline targets get no chat line, but WaitKickUserAsync is still awaited
                        // for them.
                        if (Players.IsOnline(targetUser))
                        {
                            // The message to the target names the issuer by user.Name, not by the
                            // User object.
                            Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> User {user.Name} has reset your character to the starting state.", targetUser);
                            Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Character <b>progress <color=#FFFF00>WILL</color> be retained</b> " + $"and <b>Spec points <color=#FFFF00>WILL</color> be</b> refunded.", targetUser);
                        }
                        // The reason text starts with a space, unlike the reason given in the
                        // full-wipe branch.
                        await Players.WaitKickUserAsync(user, targetUser, " character reset and spec points refund.");

                    }
                }
                catch (Exception)
                {
                    // The catch discards the exception, so the issuer only sees this fixed text,
                    // whatever actually failed.
                    string msg = $"There was a problem with character reset/spec refund. Check if you typed the name correctly.";
                    // The error goes through the same helper that the skill-level commands use for
                    // their checks.
                    Errors.Error(user, command, msg);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// The int argument goes straight to AddExperience, so the "skill points" in the messages
        /// are an experience amount.
        /// </summary>
        [ChatCommand("welbeto-GiveSkillPoints", "Grants the target set amount of skill points.")]
        public static void CommandWelbetoGiveSkillPoint(User user, User targetUser, int skillpoints)
        {
            // This is the name used for the permission lookup and in error reports, and it must
            // match the attribute.
            string command = "welbeto-GiveSkillPoints";
            // Rejected calls change nothing and only reach CommandRejected.
            if (Permissions.CanRunCommand(user, command))
            {
                // The allowed call is recorded before the experience change, so it is recorded
                // even if the change then throws.
                Permissions.CommandAllowed(user, command);

                // Any exception from the grant or the messaging leads to one generic error sent to
                // the issuer.
                try
                {
                    // The value is not checked, so a negative skillpoints removes experience. For
                    // example, -5 passes as AddExperience(-5).
                    targetUser.AddExperience(skillpoints);

                    // Always feedback the user.
                    Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> user {targetUser.Name} has"
                        + $" been given {skillpoints.ToString()} skillpoints.", user);

                    // Send message IF user is online.
                    if (Players.IsOnline(targetUser))
                    {
                        // The target sees this only when online; offline targets still receive the
                        // experience.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Skill points granted!</color> user {user.Name}" +
                        $" has granted you {skillpoints.ToString()} skillpoints.", targetUser);
                    }
                }
                catch (Exception)
                {
                    // The text suggests a mistyped name as the usual cause, since it is all the
                    // issuer gets back.
                    string msg = $"There was a problem with giving skill points. Check if you typed the name correctly.";
                    // The exception details are not passed on, only this message.
                    Errors.Error(user, command, msg);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// The argument order is amount first, then target, which is not the order the other
        /// commands here use.
        /// </summary>
        [ChatCommand("welbeto-GiveSpecPoint", "Grants the reciever a specialization point.")]
        public static void CommandWelbetoGiveSpecPoint(User user, int amount, User targetUser)
        {
            // This string names the command for the permission check and for the error reports.
            string command = "welbeto-GiveSpecPoint";
            // Permission is checked before anything is parsed or changed.
            if (Permissions.CanRunCommand(user, command))
            {
                // The allowed call is recorded before the points change, so the record stands even
                // if the change fails.
                Permissions.CommandAllowed(user, command);

                try
                {
                    // Always feedback the user.
                    Helpers.Skills.ChangeSpecPoints(amount, targetUser);
                    // The issuer message is sent after ChangeSpecPoints returns, so a throw there
                    // skips it and goes to the catch.
                    Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> user {targetUser.Name} has" +
                        $" been given {amount.ToString()} specialisation point(s).", user);

                    // Send message IF user is online.
                    if (Players.IsOnline(targetUser))
                    {
                        // The Skills UI is toggled only for online targets, so the new point count
                        // shows without a kick.
                        UI.ToggleUI("Skills", targetUser);
                        // The amount is shown exactly as passed, so a negative value appears as a
                        // negative grant.
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Specialisation point granted!</color> user {user.Name}" +
                        $" has granted you {amount.ToString()} specialisation point(s).", targetUser);
                    }
                }
                catch (Exception)
                {
                    // The exception is swallowed and replaced with this fixed text.
                    string msg = $"There was a problem with grnting spec points. Check if you typed the name correctly.";
                    // The error is reported with the command name so the issuer knows which
                    // command failed.
                    Errors.Error(user, command, msg);
                }
            }
            else
            {
                // An unauthorised issuer changes nothing.
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// Raising a level only sends messages, while lowering it strips the skill's talents and
        /// ends with a kick. This command has no try/catch, so exceptions are not turned into a
        /// chat error.
        /// </summary>
        [ChatCommand("welbeto-SetJobLevel", "Sets skill level, it will kick user briefly if downgrading.")]
        public static async Task CommandWelbetoSetJobLevelAsync(User user, User targetUser, string skillName, int level)
        {
            // The command name is used for the permission lookup and for every error call below.
            string command = "welbeto-SetJobLevel";
            if (Permissions.CanRunCommand(user, command))
            {
                // The allowed call is recorded before any name lookup, so it is recorded even when
                // the skill name is then rejected.
                Permissions.CommandAllowed(user, command);

                // The name is normalised once and reused for the exists, uniqueness and type
                // lookups, so all three see the same string.
                string skill = Helpers.Skills.FormatSkillName(skillName);
                // The skillset is captured before LearnSkill may add to it, and this same
                // reference is what gets passed to the lookups.
                var skillset = targetUser.Skillset;
                // The talents are only used in the downgrade path, for the Mining check and for
                // talent removal.
                var talents = targetUser.Talentset;

                // Skill exists, preliminary checks
                if (Helpers.Skills.ExistsSkill(skill))
                {
                    // exists
                    if (!Helpers.Skills.IsMultipleNotLiteralSkill(skill))
                    {
                        // Only one match
                        // Store initial skill as type
                        Type skillType = Helpers.Skills.GetMatchSkillAsType(skill);
                        // A null type ends the command here with no message to the issuer.
                        if (skillType == null)
                        {
                            // This return sends no feedback and leaves the skillset untouched.
                            return;
                        }
                        else
                        {
                            // Level 0 is refused here and redirected to welbeto-ResetJob. Because
                            // of this the clamp below never produces 0 from a literal 0.
                            if (level != 0)
                            {
                                // Clamp the requested level between 0 and 7.
                                if (level > 7)
                                {
                                    // For example, a request for 9 becomes 7.
                                    level = 7;
                                }
                                // A negative request such as -3 passes the zero check above and
                                // then becomes 0 here.
                                if (level < 0)
                                {
                                    // Only a negative request can end up as 0 at this point.
                                    level = 0;
                                }

                                // Check if skillset has specified skill, if not then learn it.
                                if (!Helpers.Skills.IsSkillInSkillset(skillType, skillset))
                                {
                                    // We need to add it to user now since is not learned.
                                    skillset.LearnSkill(skillType);
                                }

                                // Retrieve users skill
                                var userSkill = Helpers.Skills.GetSkillInSkillSet(skillType, skillset);

                                // Further check if skill is null then return, if not contitue with modified skill
                                // since we checked if it was a null
                                if (userSkill != null)
                                {
                                    // Error - user may select root skill - it causes naughty bad exception.
                                    if (!Helpers.Skills.IsRootSkill(userSkill))
                                    {
                                        // If user skill is already on a requested level then avoid errors and tell user.
                                        if (userSkill.Level != level)
                                        {
                                            // Check if user is leveling a skill or downleveling a skill
                                            if (level > userSkill.Level)
                                            {
                                                // User leveled up skill

                                                // Get initial skill level - to check if we need to grant spec point afterwards
                                                int skillLevelCheck = Helpers.Skills.GetCurrentSkillLevel(userSkill);

                                                // Skill level up
                                                userSkill.ForceSetLevel(level);

                                                // Grant 1 spec point if level 0
                                                if (skillLevelCheck <= 0)
                                                {
                                                    // ChangeSpecPoints is called with 1 when the
                                                    // starting level was 0 or less. For example, a raise
                                                    // from 0 to 3 grants one point, and a raise from 2
                                                    // to 5 grants none.
                                                    Helpers.Skills.ChangeSpecPoints(1, targetUser);
                                                }

                                                // PointAdded runs after the level change and any
                                                // spec point grant, so it sees the new level.
                                                skillset.PointAdded(userSkill);

                                                // The refresh and the static event run after
                                                // PointAdded, so listeners see the new level and any
                                                // unlocks.
                                                skillset.RefreshSkills();
                                                // The static event fires for the whole server; no
                                                // kick follows on the raise path.
                                                Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                                                // Send a message to user if online
                                                if (Players.IsOnline(targetUser))
                                                {
                                                    // userSkill.UILink() gives a chat link to the skill,
                                                    // and the level shown is the clamped value, not the
                                                    // raw input.
                                                    Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> {user} has set your skill {userSkill.UILink()} to level {level}", targetUser);
                                                }
                                                // Always give a feedback to the user who issued the command.
                                                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> Set skill {userSkill.UILink()} to level <b>{level}</b> for user {targetUser}", user);
                                                // The log line gives the skill's display name but
                                                // not the new level.
                                                Text.WriteLine(Text.Con(user.Name, " raised level of ", userSkill.DisplayName, " for user ", targetUser.Name), true, Log.LogType.Info);

                                            }
                                            else
                                            {
                                                // User downleveled skill

                                                // Set the level
                                                userSkill.ForceSetLevel(level);

                                                // Clear all existing skill talents
                                                var talentList = userSkill.Talents.ToList();
                                                // The talent groups are flattened into one list of
                                                // types. For example, two groups of two talents give
                                                // four types to remove.
                                                var talentTypeToClear = new System.Collections.Generic.List<Type>();

                                                // Every talent group of the skill is walked,
                                                // whatever the new level, so a downgrade clears all
                                                // of the skill's talents.
                                                foreach (var group in talentList)
                                                {
                                                    // All talent types in each group are collected, even
                                                    // ones the user never picked.
                                                    foreach (var type in group.Talents)
                                                    {
                                                        // The types are collected first and removed in a
                                                        // separate loop, so the removal never touches
                                                        // talentList while it is being walked.
                                                        talentTypeToClear.Add(type);
                                                    }
                                                }

                                                // Removes our Root Miner level 1 ability.
                                                // Checks for leveling in skill is handled in the method.
                                                if (skillType.Name == "MiningSkill" && level < 6 && talents.HasTalent("MiningSweepingHandsTalent"))
                                                {
                                                    // This only runs when Mining drops below 6 and the
                                                    // user has the talent, and it happens before the
                                                    // talent removal loop.
                                                    Helpers.Skills.OnPickupObjectClear(targetUser);
                                                }

                                                // Execute Talent removal
                                                foreach (var talentType in talentTypeToClear)
                                                {
                                                    // Each listed type is removed from the user's talent
                                                    // collection; a type the user does not hold is
                                                    // simply not found there.
                                                    talents.Talents.Remove(talentType);
                                                }

                                                // Required to learn back unlocked abilities
                                                skillset.PointAdded(userSkill);

                                                // Refresh everything - Cause skills are freakin badgers.
                                                skillset.RefreshSkills();
                                                // The event fires before the messages and the kick,
                                                // so the server state is already updated when the
                                                // player reconnects.
                                                Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                                                // The issuer hears about the downgrade and the
                                                // coming kick before it starts.
                                                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> Downleveled skill {userSkill.UILink()} to level <b>{level}</b> for user {targetUser}", user);
                                                // The kick is announced to the issuer whether or not
                                                // the target is online.
                                                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> {targetUser} will be <b>kicked</b> briefly for UI update.", user);
                                                // The log line records the downgrade before the kick
                                                // is awaited.
                                                Text.WriteLine(Text.Con(user.Name, " lowered level of ", userSkill.DisplayName, " for user ", targetUser.Name), true, Log.LogType.Info);

                                                // UI update requires kick
                                                await Players.WaitKickUserAsync(user, targetUser, "skill level downgrade.");
                                            }
                                        }
                                        else
                                        {
                                            // An equal level stops the command with no changes,
                                            // after any LearnSkill above has already run.
                                            Errors.Error(user, command, "Skill already on requested level.");
                                        }
                                    }
                                    else
                                    { // selected skill is rootskill
                                        // Root skills are rejected before any level change, as the
                                        // existing comment above notes.
                                        Errors.ErrorRootSkill(user, command, userSkill);
                                    }
                                }
                                else
                                { // user does not know the skill
                                    // This is reached when the lookup returns null even after the
                                    // LearnSkill step above.
                                    Errors.ErrorUserSkillUnknown(user, command, targetUser, skillType);
                                }
                            }
                            else
                            {
                                // This points the issuer to ResetJob, which handles talents and
                                // the spec point for a full reset.
                                Errors.Error(user, command, "Selected level 0. To reset skill, please use command: welbeto-ResetJob");
                            }
                        }
                    }
                    else
                    {
                        // The error names the ambiguous normalised name, so the issuer can choose
                        // a more exact one.
                        Errors.ErrorMultipleSkills(user, command, skill);
                    }
                }
                else
                { // Not exists
                    // An unknown skill name ends the command before the skillset is touched.
                    Errors.ErrorSkillNotExist(user, command);
                }
            }
            else
            {
                // An unauthorised issuer changes nothing and gets CommandRejected.
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// The skill's talents are always cleared. A scroll skill is then dropped from the
        /// skillset, and any other skill is forced to level 0. The spec point flag only decides
        /// whether ChangeSpecPoints(-1) is called.
        /// </summary>
        [ChatCommand("welbeto-ResetJob", "Resets skill level to starting state / unlearns it.")]
        public static async Task CommandWelbetoResetJobLevelAsync(User user, User targetUser, string skillName, bool refundSpecPoint)
        {
            // The command name is passed to the permission check and to every error helper.
            string command = "welbeto-ResetJob";
            // Authorisation is checked before the skill name is normalised.
            if (Permissions.CanRunCommand(user, command))
            {
                // The allowed call is recorded before the skill lookups, so it stands even if they
                // fail.
                Permissions.CommandAllowed(user, command);

                // The same normalisation as welbeto-SetJobLevel is used, so the same name inputs
                // match in both commands.
                string skill = Helpers.Skills.FormatSkillName(skillName);
                // This skillset reference is both searched and, in the scroll branch, given a new
                // Skills array.
                var skillset = targetUser.Skillset;
                // The talents are needed for the Mining check and for removing each collected
                // talent type.
                var talents = targetUser.Talentset;

                // Skill exists, preliminary checks
                if (Helpers.Skills.ExistsSkill(skill))
                {
                    // exists
                    if (!Helpers.Skills.IsMultipleNotLiteralSkill(skill))
                    {
                        // Only one match
                        // Store initial skill as type
                        Type skillType = Helpers.Skills.GetMatchSkillAsType(skill);

                        // Retrieve users skill.
                        var userSkill = Helpers.Skills.GetSkillInSkillSet(skillType, skillset);

                        // Check if users skill is null
                        if (userSkill != null)
                        {
                            // Check if user skill is root - prevent indexing error
                            if (Helpers.Skills.IsRootSkill(userSkill))
                            {
                                // Root skills are rejected before any talents or levels are
                                // changed.
                                Errors.ErrorRootSkill(user, command, userSkill);
                            }
                            else
                            {
                                // Checks have been successful

                                // Clear all existing skill talents
                                var talentList = userSkill.Talents.ToList();
                                // The types are gathered before any removal so the talent
                                // collection is not changed while talentList is being read.
                                var talentTypeToClear = new System.Collections.Generic.List<Type>();

                                // All talent groups of the skill are flattened, so every talent
                                // tied to this skill is removed.
                                foreach (var group in talentList)
                                {
                                    // Every type in each group is added, whether or not the user
                                    // picked it.
                                    foreach (var type in group.Talents)
                                    {
                                        // Building the list first keeps the Mining check below in
                                        // front of the actual removal.
                                        talentTypeToClear.Add(type);
                                    }
                                }

                                // Removes our Root Miner level 1 ability.
                                // Checks for leveling in skill is handled in the method.
                                if (skillType.Name == "MiningSkill" && talents.HasTalent("MiningSweepingHandsTalent"))
                                {
                                    // Unlike the check in welbeto-SetJobLevel, this has no level
                                    // condition: any reset of Mining with the talent present
                                    // triggers it.
                                    Helpers.Skills.OnPickupObjectClear(targetUser);
                                }

                                // Execute Talent removal
                                foreach (var talentType in talentTypeToClear)
                                {
                                    // Each collected type is removed from the user's talents.
                                    talents.Talents.Remove(talentType);
                                }

                                // Reset skill
                                if (userSkill.SkillTree.RequiresScroll)
                                {
                                    // Skill wont require to learn it back with scroll afterwards.
                                    var skillList = skillset.Skills.ToList();

                                    // Implicitly cast our user skill so it comes matches the array type.
                                    Eco.Gameplay.Skills.Skill toRemove = userSkill;
                                    // List.Remove drops the first element equal to toRemove; the
                                    // array is then rebuilt from the remaining skills.
                                    skillList.Remove(toRemove);

                                    // Set array type - will then be available for removal.
                                    Eco.Gameplay.Skills.Skill[] result = skillList.ToArray();

                                    // Set the user.
                                    skillset.Skills = result;

                                    // The refresh runs after the new array is assigned, so the
                                    // skill no longer appears for the user.
                                    skillset.RefreshSkills();
                                    // The change event fires for all listeners once the skill has
                                    // been dropped.
                                    Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                                    // With refundSpecPoint false the count drops by one; with
                                    // true, no ChangeSpecPoints call is made.
                                    if (!refundSpecPoint)
                                    {
                                        // In this branch the point change comes after the refresh
                                        // and the event.
                                        Helpers.Skills.ChangeSpecPoints(-1, targetUser);
                                    }
                                }
                                else
                                {
                                    // Force level 0
                                    userSkill.ForceSetLevel(0);

                                    // This uses the same flag rule as the scroll branch, but here
                                    // the point change comes before the refresh.
                                    if (!refundSpecPoint)
                                    {
                                        // With refundSpecPoint false the count drops by one,
                                        // before RefreshSkills runs.
                                        Helpers.Skills.ChangeSpecPoints(-1, targetUser);
                                    }

                                    // The refresh comes after both the level change and the point
                                    // change, so it sees both.
                                    skillset.RefreshSkills();
                                    // The event fires after the level has been forced to 0.
                                    Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();
                                }

                                // userSkill still links to the skill, even after it has been
                                // dropped from the skillset in the scroll case.
                                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Abandoned skill {userSkill.UILink()} for user {targetUser}", user);
                                // The kick is announced before it is awaited.
                                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> {targetUser} will be <b>kicked</b> briefly for UI update.", user);
                                // The log line records the reset before the kick.
                                Text.WriteLine(Text.Con(user.Name, " issued job level reset of ", userSkill.DisplayName, " for user ", targetUser.Name), true, Log.LogType.Info);

                                // UI update requires kick
                                await Players.WaitKickUserAsync(user, targetUser, "skill level downgrade");
                            }
                        }
                        else
                        {
                            // A skill that exists but is not in the user's skillset is reported,
                            // and nothing is changed.
                            Errors.ErrorUserSkillUnknown(user, command, targetUser, skillType);
                        }
                    }
                    else
                    {
                        // An ambiguous name stops the command with nothing changed.
                        Errors.ErrorMultipleSkills(user, command, skill);
                    }
                }
                else
                { // Not exists
                    // An unknown name ends the command before any lookup in the skillset.
                    Errors.ErrorSkillNotExist(user, command);
                }
            }
            else
            {
                // An unauthorised issuer changes nothing.
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// The whole talent set is cleared, not just one skill's talents, and the player is kicked.
        /// There is no try/catch here either.
        /// </summary>
        [ChatCommand("welbeto-ResetTalents", "Resets Talents and allows to select them again.")]
        public static async Task CommandWelbetoResetTalentsAsync(User user, User targetUser)
        {
            // The command name is shared by the permission check and by the rejection.
            string command = "welbeto-ResetTalents";
            // Nothing is touched until the permission check passes.
            if (Permissions.CanRunCommand(user, command))
            {
                // The allowed call is recorded before the talents are cleared.
                Permissions.CommandAllowed(user, command);

                // Both references are taken from the target up front and used for the clear and
                // the refresh.
                var talents = targetUser.Talentset;
                // The skillset is only used here for the refresh after the clear.
                var skillset = targetUser.Skillset;

                // Removes our Root Miner level 1 ability.
                // Checks for leveling in skill is handled in the method.
                if (talents.HasTalent("MiningSweepingHandsTalent"))
                {
                    // This runs while HasTalent can still see the talent, that is, before the
                    // clear below.
                    Helpers.Skills.OnPickupObjectClear(targetUser);
                }

                // ready to clear
                talents.Talents.Clear();

                // required to refresh skills - reload made previous learned talents available again.
                skillset.RefreshSkills();
                // The static event fires after the refresh, so listeners see the empty talent set.
                Eco.Gameplay.Skills.Skill.OnSkillsChanged.Invoke();

                // The issuer is told about the reset and the kick before the kick is awaited.
                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Talents for user: {targetUser} have been reset.", user);
                // The kick message goes to the issuer whether or not the target is online.
                Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> {targetUser} will be <b>kicked</b> briefly for UI update.", user);

                // Because the kick is awaited first, the log line below is written only after
                // WaitKickUserAsync completes.
                await Players.WaitKickUserAsync(user, targetUser, "Talents reset.");
                // The log line names the issuer and the target but not which talents were removed.
                Text.WriteLine(Text.Con(user.Name, " issued reset of ", targetUser.Name, " talents."), true, Log.LogType.Info);
            }
            else
            {
                // An unauthorised call changes nothing.
                Permissions.CommandRejected(user, command);
            }
        }
    }
}
