/*
 * Brings a server's stored plugin configuration into line with the running plugin. UpdateOnInit
 * works on disk: it renames Messages.json to TimerMessages.json, moves text, json and per-user
 * home files out of the toolbox directory into their own directories, then fills missing or zero
 * settings values with defaults and saves them. CheckCmdUpdates works on command permissions: it
 * first runs PatchExistingCommands on the running command list, then appends every definition
 * whose name is not yet stored, and finally sorts the stored list, puts it in
 * ZenteZoPlugin.commandsWithLevelsList and writes it to file. Most steps are gated by
 * Defaults.version >= a fixed Version, so they run on that version and on every later one; two
 * steps compare Defaults.versionString for an exact match instead.
 */
using Asphalt.Service;
using Eco.Gameplay.Players;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using System;
using System.Collections.Generic;
using System.Linq;
using static ZenteZo.Depository.CommandDescriptions;

namespace ZenteZo.Helpers
{
    /// <summary>
    /// Has only static members, so it keeps no state of its own; the state it reads and changes
    /// lives in ZenteZoPlugin's settings and permission stores and in files under Defaults paths.
    /// </summary>
    internal class Updates
    {
        /// <summary>
        /// Lists the command definitions this build knows. CheckCmdUpdates matches the list it is
        /// given against stored commands by exact, case-sensitive CommandName and appends only
        /// names that are missing. Changing PermissionLevel, Description or TypeTag here therefore
        /// does not alter an entry a server has already stored. The appended items are these same
        /// Command objects, not copies.
        /// </summary>
        public static List<Command> updatedAddedCommands = new List<Command>
        {
            new Command
            {
                // Entries with no TypeTag keep Command's default for it. Several entries use
                // PermissionGroup.Disabled. Because stored names are never overwritten, moving an
                // entry to another group here only reaches servers that do not have that name
                // stored yet.
                CommandName = "welbeto-MotdEnable",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Enable Message of the Day."
            },
            new Command
            {
                CommandName = "welbeto-MotdDisable",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Disable Message of the Day."
            },
            new Command
            {
                CommandName = "welbeto-MotdShowPopUp",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Change config: Show MOTD as PopUp window, accepts True or False."
            },
            new Command
            {
                CommandName = "welbeto-MotdShowInChat",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Change config: Show MOTD in chat, accepts True or False."
            },
            new Command
            {
                CommandName = "welbeto-MotdSetMsg",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Set MOTD message. Accepts colors and formatting."
            },
            new Command
            {
                CommandName = "welbeto-MotdShow",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Displays current MOTD."
            },
            new Command
            {
                CommandName = "welbeto-MotdSetTitle",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Sets title and header of the MOTD."
            },
            new Command
            {
                CommandName = "welbeto-Rules",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Displays current server rules."
            },
            new Command
            {
                CommandName = "welbeto-SetRules",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Sets server rules."
            },
            new Command
            {
                CommandName = "welbeto-UserCurrencies",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Lists all bank accounts containing specified currency."
            },
            new Command
            {
                CommandName = "welbeto-UserBankAccounts",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "List all user's bank accounts with content."
            },
            new Command
            {
                CommandName = "welbeto-DeductAccount",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Deduct X amount of Y currency from z account"
            },
            new Command
            {
                CommandName = "welbeto-ZeroOutCurrency",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes currency from circulation."
            },
            new Command
            {
                CommandName = "welbeto-ZeroOutCredits",
                PermissionLevel = Permissions.PermissionGroup.Disabled,
                Description = "Removes starting credits from circulation."
            },
            new Command
            {
                CommandName = "welbeto-SendPopUp",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Sends an OK Pop-up message to a specified player."
            },
            new Command
            {
                CommandName = "welbeto-AddAccountManager",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Adds user as manager to bank account with ID"
            },
            new Command
            {
                CommandName = "welbeto-RemoveAccountManager",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes user as manager from bank account with ID."
            },
            new Command
            {
                CommandName = "welbeto-AddAccountUser",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Adds user to bank account with ID."
            },
            new Command
            {
                CommandName = "welbeto-RemoveAccountUser",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes user from bank account with ID."
            },
            new Command
            {
                CommandName = "welbeto-CreateAccount",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Creates an account with specified name."
            },
            new Command
            {
                CommandName = "welbeto-DeleteAccount",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Deletes an account even if there is still currency on it."
            },
            new Command
            {
                CommandName = "welbeto-SetAccountOwner",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Manually set an account creator."
            },
            new Command
            {
                CommandName = "welbeto-LawBanCurrency",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Issues law preventing specified currency from being minted."
            },
            new Command
            {
                CommandName = "welbeto-SetJobLevel",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Sets skill level, it will kick user briefly if downgrading."
            },
            new Command
            {
                CommandName = "welbeto-ResetJob",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Resets skill level to starting state / unlearns it."
            },
            new Command
            {
                CommandName = "welbeto-ResetTalents",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Resets Talents and allows to select them again."
            },
            new Command
            {
                CommandName = "welbeto-ResetPlayer",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Resets progression and/or refunds specialty points. Causes brief kick."
            },
            new Command
            {
                CommandName = "welbeto-AddToDeed",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Adds user to current deed"
            },
            new Command
            {
                CommandName = "welbeto-RemoveFromDeed",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes user from current deed"
            },
            new Command
            {
                CommandName = "welbeto-RepairAllRooms",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Repairs all broken rooms. Warning: Heavy load on server!"
            },
            new Command
            {
                CommandName = "welbeto-UnclaimAbandoned",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Unclaim plots across the world where the owner hasn't logged in for X days",
                TypeTag = Tag.Property
            },
            new Command
            {
                CommandName = "welbeto-SetTimerMsg",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Sets new timer message.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-DelTimerMsg",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Deletes existing timer message. Finds the target msg by its title.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-TimerMsgEnable",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Enables Timer Message Module.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-TimerMsgDisable",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Disables Timer Message Module.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-ChangeDefTimerMsg",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Changes the degfault timer of the existing timer message.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-CheckTimers",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Checks currently enabled timers and their remaining time.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-ConfigTimersReload",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Reloads timer messages configuration from files.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-ChangeRunningTimerMsg",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Changes the running timer of the existing timer message.",
                TypeTag = Tag.TimerMessages
            },
            new Command
            {
                CommandName = "welbeto-SetTime",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Sets specified hour (0-23).",
                TypeTag = Tag.Gameplay
            },
            new Command
            {
                CommandName = "welbeto-HomeTimerEnable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enables cooldown timer for welbeto-GoHome command.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-HomeTimerDisable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Disables cooldown timer for welbeto-GoHome command.",
                TypeTag= Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-SetHomeTimer",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Sets timer for <color=yellow>/welbeto-GoHome</color> command.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-HomeTimerReset",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Reduces ongoing cooldown of user's timer to 0, so they can teleport again.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-HomeTimerResetAll",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Reduces active cooldown timers of all users to 0.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-SetHome",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Sets current location as your home.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-GoHome",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Teleports you to your set home location.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-IpLogEnable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enables Connections and IP Logging Module.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-IpLogDisable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Disables Connections and IP Logging Module.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-CSVEnable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enables CSV file creation for IP Logger.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-CSVDisable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Disables CSV file creation for IP Logger.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-IP",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Displays player's IP Address.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-sameIP",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Checks if there are characters sharing same IP Address.",
                TypeTag = Tag.Connections
            },
            new Command
            {
                CommandName = "welbeto-GoSpawn",
                PermissionLevel = Permissions.PermissionGroup.Disabled,
                Description = "Teleports you to the set spawn location on server.",
                TypeTag = Tag.Home
            },
            new Command
            {
                CommandName = "welbeto-ScheduledEnable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enables scheduled messages module.",
                TypeTag = Tag.ScheduledMessages
            },
            new Command
            {
                CommandName = "welbeto-ScheduledDisable",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Disables scheduled messages module.",
                TypeTag = Tag.ScheduledMessages
            },
             new Command
            {
                CommandName = "welbeto-ScheduledList",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Lists currently stored scheduled messages and their settings.",
                TypeTag = Tag.ScheduledMessages
            },
             new Command
            {
                CommandName = "welbeto-ScheduledSet",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Sets new scheduled message.",
                TypeTag = Tag.ScheduledMessages
            },
            new Command
            {
                CommandName = "welbeto-ScheduledTime",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Changes the time at which scheduled message will trigger.",
                TypeTag = Tag.ScheduledMessages
            },
            new Command
            {
                CommandName = "welbeto-ScheduledDelete",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Deletes selected scheduled message.",
                TypeTag = Tag.ScheduledMessages
            },
            new Command
            {
                CommandName = "welbeto-ShowLog",
                PermissionLevel = Permissions.PermissionGroup.Disabled,
                Description = "View current server changes log.",
                TypeTag = Tag.Settings
            },
             new Command
            {
                CommandName = "welbeto-SetServerChangelog",
                PermissionLevel = Permissions.PermissionGroup.Disabled,
                Description = "Sets server changelog. It is better to edit it directly in the file.",
                TypeTag = Tag.Settings
            },
             new Command
            {
                CommandName = "welbeto-RulesAccept",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Accept or Reject server rules.",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-RulesPlayers",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "List players who haven't accepted server rules.",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-RulesEnforce",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Set enforce server rules acceptance to true or false.",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-RulesForcePass",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Set Require server passphrase for rules acceptance to true or false. ",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-RulesSetPass",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Set server secret passphrase (requires string)",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-RulesPreventClaim",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Prevent players who haven't accepted server rules from claiming land.",
                TypeTag = Tag.Rules
            },
             new Command
            {
                CommandName = "welbeto-UnclaimPlayer",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Unclaim specified player's property.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-RulesShowPass",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Displays current passphrase set for server rules.",
                TypeTag = Tag.Rules
            },
            new Command
            {
                CommandName = "welbeto-ClaimPlot",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Changes the owner of the plot you stand on to specified user.",
                TypeTag = Tag.Chat
            },
            new Command
            {
                CommandName = "welbeto-TransferAllClaims",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Transfers all land claims from Player A to Player B.",
                TypeTag = Tag.Property
            },
            new Command
            {
                CommandName = "welbeto-Mute",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Mutes player from the chat for specified amount of time.",
                TypeTag = Tag.TemporaryActionBans
            },
             new Command
            {
                CommandName = "welbeto-PreventChopping",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Prevents player from chopping trees for specified amount of time.",
                 TypeTag = Tag.TemporaryActionBans,
             },
             new Command
            {
                CommandName = "welbeto-BanPlayerTemporary",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Bans player from the server for specified amount of time.",
                 TypeTag = Tag.TemporaryActionBans
            },
             new Command
            {
                CommandName = "welbeto-ClearRubble",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes all mining leftovers, rubble from the server.",
                 TypeTag = Tag.ServerMaintenance
             },
             new Command
            {
                CommandName = "welbeto-ClearTreeDebris",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Removes tree debris from the server, including stumps.",
                 TypeTag = Tag.ServerMaintenance
             },
             new Command
            {
                CommandName = "welbeto-DebrisReport",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Generates report on mining rubble, stumps and tree debris numbers on server.",
                 TypeTag = Tag.ServerMaintenance
             },
             new Command
            {
                CommandName = "welbeto-PreventMining",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Prevents player from mining for specified amount of time.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-UnbanPlayerTemporary",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Retracts temporary ban issued against the player.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-UnMute",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Allows player to use the chat again.",
                 TypeTag = Tag.Chat
             },
             new Command
            {
                CommandName ="welbeto-AllowChopping",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Retracts temporary chopping ban issued against specified player.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-AllowMining",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Retracts temporary mining ban issued against specified player.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-AllowClaiming",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Allows specified player to claim land, retractig the prevention.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-PreventClaiming",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Prevents player from claiming land for specified amount of time.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-PerDemographic",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Lists users on per demographic basis.",
                 TypeTag = Tag.PlayerGroups
             },
             new Command
            {
                CommandName = "welbeto-ListTempBans",
                PermissionLevel = Permissions.PermissionGroup.Moderator,
                Description = "Lists currently active temporary bans.",
                 TypeTag = Tag.TemporaryActionBans
             },
             new Command
            {
                CommandName = "welbeto-ChangeDeedOwner",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Changes the owner of the deed, that issuing player stands on.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-LogChat",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enables or disables Chat Logging.",
                 TypeTag = Tag.Chat
             },
             new Command
            {
                CommandName = "welbeto-HomeRequireCalories",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enable or disable calories cost for <color=yellow>welbeto-GoHome</color> command.",
                TypeTag = Tag.Home
            },
             new Command
            {
                CommandName = "welbeto-HomeRequireCost",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enable or disable global currency cost for <color=yellow>welbeto-GoHome</color> command.",
                TypeTag = Tag.Home
            },
             new Command
            {
                CommandName = "welbeto-HomeCostAmount",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Set global currency amount users pay for teleporting home.",
                 TypeTag = Tag.Home
             },
             new Command
            {
                CommandName = "welbeto-HomeCaloriesAmount",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Set calories amount users pay to teleport home.",
                 TypeTag = Tag.Home
             },
             new Command
            {
                CommandName = "welbeto-VehicleUnclaim",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Unclaims vehicle the issuer is standing around.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-VehicleClaim",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Claims vehicle of the current owner for the new owner.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-UnclaimAllPlayerVehicles",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Unclaims all vehicles beloning to specified player.",
                 TypeTag = Tag.Property
             },
             new Command
            {
                CommandName = "welbeto-VehiclesListPlayer",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Lists vehicles belonging to specified player. ",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-VehiclesList",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Lists vehicles belonging to player issuing the command.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-VehiclesListUnowned",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Lists unowned vehicles with locations.",
                 TypeTag = Tag.Property
             },
             new Command
            {
                CommandName = "welbeto-ListInactive",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Lists players inactive for specifed number of days.",
                TypeTag = Tag.PlayerGroups
            },
             new Command
            {
                CommandName = "welbeto-VehiclesTransferAll",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Transfers All Vehicles from player A to player B.",
                TypeTag = Tag.Property
            },
             new Command
            {
                CommandName = "welbeto-TagConfigure",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Decide to show tag in chat, in tooltip, pick its color.",
                TypeTag = Tag.PlayerGroups
            },
             new Command
            {
                CommandName = "welbeto-TagCheck",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Checks the configuration of the specified tag.",
                TypeTag = Tag.PlayerGroups
                 
            },
             new Command
            {
                CommandName = "welbeto-MintingRightsRequire",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "If set to true, in order to mint currency, minting rights are required.",
                 TypeTag = Tag.Finances
             },
             new Command
            {
                CommandName = "welbeto-MintingRightsGrant",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Grant minting rights.",
                 TypeTag = Tag.Finances
             },
             new Command
            {
                CommandName = "welbeto-MintingRightsRevoke",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Revoke minting rights.",
                 TypeTag = Tag.Finances
             },
             new Command
            {
                CommandName = "welbeto-MintingRightsList",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "List players who have been granted minting rights.",
                 TypeTag = Tag.Finances
             },
             new Command
            {
                CommandName = "welbeto-TagCustomNameSet",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Sets custom name for one of the special tags: Admin, Moderator or Server Owner.",
                 TypeTag = Tag.PlayerGroups
             },
             new Command
            {
                CommandName = "welbeto-TagCustomNameClear",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Clears custom name from one of the special tags.",
                 TypeTag = Tag.PlayerGroups
             },
             new Command
            {
                CommandName = "welbeto-Marry",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Proposes to marry a specified player.",
                 TypeTag = Tag.Gameplay
             },
             new Command
            {
                CommandName = "welbeto-Divorce",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Divorces specified player.",
                 TypeTag = Tag.Gameplay
             },
             new Command
            {
                CommandName = "welbeto-MarriagesAllow",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Enable or Disable Marriages Module.",
                 TypeTag = Tag.Gameplay
             },
             new Command
            {
                CommandName = "welbeto-MarriagesList",
                PermissionLevel = Permissions.PermissionGroup.User,
                Description = "Lists existing marriages.",
                 TypeTag = Tag.Gameplay
             },
             new Command
            {
                CommandName = "welbeto-DrainUserBankAccounts",
                PermissionLevel = Permissions.PermissionGroup.Admin,
                Description = "Drains all bank acounts belonging to specified player into the Treasury.",
                TypeTag = Tag.Finances
            },
        };

        /// <summary>
        /// Runs the file and settings migrations in a fixed order. Each step first checks for a
        /// legacy file, a directory, or a null or zero value, and does nothing when there is none.
        /// The text file names are read from settings before the settings reload that follows the
        /// json move. The default fill-ins at the end read settings only after that reload, so they
        /// see the moved files.
        /// </summary>
        public static void UpdateOnInit()
        {
            // System.Version compares each component as a number. Version 1.10.0 is therefore >=
            // 1.7.4 here, whereas a string comparison would put "1.10.0" before "1.7.4".
            if (Defaults.version >= new Version(1, 7, 4))
            {
                // Both paths sit directly in the toolbox directory, so this step only changes the
                // file name; it does not move the file to another directory.
                string legacyMessagesPath = System.IO.Path.Combine(Defaults.defaultToolboxPath, "Messages.json");
                // Target of the rename. Any existing file at this path is replaced by the legacy
                // file below.
                string timerMessagesPath = System.IO.Path.Combine(Defaults.defaultToolboxPath, "TimerMessages.json");

                // Acts only while the legacy file exists. After a successful move it is gone, so
                // later starts skip this block.
                if (System.IO.File.Exists(legacyMessagesPath))
                {
                    // Announces the rename before trying it, so the console shows which file was
                    // attempted even if the move then fails.
                    Text.WriteLine(true, "Obsolete file Messages.json detected, updating to TimerMessages.json", true);
                    // Delete, move and reload share this single try, so a failure in any of them
                    // stops the remaining steps and is reported once below.
                    try
                    {
                        // File.Move throws when the destination already exists, so an existing
                        // TimerMessages.json is deleted first. The content of Messages.json then
                        // replaces it.
                        if (System.IO.File.Exists(timerMessagesPath))
                        {
                            // Removes the current TimerMessages.json. Its content is lost even if
                            // the move that follows fails.
                            System.IO.File.Delete(timerMessagesPath);
                        }
                        // Renames within the same directory. From here on, Messages.json no longer
                        // exists.
                        System.IO.File.Move(legacyMessagesPath, timerMessagesPath);
                        // After the success message, the timer messages module is reloaded so that
                        // it reads the renamed file rather than what it loaded before.
                        Text.WriteLine(true, "TimerMessages.json created and updated.", true);
                        ((IReloadable)ZenteZoPlugin.TimerMessages).Reload();
                    }
                    catch (Exception e)
                    {
                        // Any exception reaches here with only its message. If the delete
                        // succeeded but the move failed, Messages.json is still present and the
                        // check below reports it.
                        Errors.ErrorConsole("Unable to update obsolete file.", null, e.Message);
                    }
                }
                // Works as the check on the step above. After a successful move the file is absent
                // and no warning is printed; after a failed move, or if the move never ran, the
                // warning appears on every start until the file is removed.
                if (System.IO.File.Exists(legacyMessagesPath))
                {
                    // Gives both full paths in yellow, so the server owner can see which file to
                    // delete and which file is used instead.
                    Text.WriteLine(true, ConsoleColor.Yellow, "Obsolete file " + legacyMessagesPath + " was detected, but it was not possible to update it automatically. Please delete the file and use " + timerMessagesPath + " instead.", true);
                }
            }

            // Config file locations overhaul.
            if (Defaults.version >= new Version(1, 7, 5))
            {
                // Reused for the text pass and then the json pass. It is cleared after each move
                // so that the json pass does not try to move the text files again.
                List<string> filesToMove = new List<string>();

                // File names come from the rules, MOTD and changelog settings as currently loaded,
                // before the settings reload below. A null result means none of the three names
                // was set.
                List<string> legacyTxtsList = BuildLegacyTxtFilesNames();
                // One name per settings category, each as "<category>.json". A null result means
                // there are no categories.
                List<string> legacyJsonList = BuildLegacyJsonFileNames();

                // Checked once here. The text and json moves above do not touch this directory, so
                // the flag is still accurate when it is used further down.
                bool obsoleteDirPresent = System.IO.Directory.Exists(System.IO.Path.Combine(Defaults.defaultToolboxPath, "UserHomes"));
                // The null check matters because BuildLegacyTxtFilesNames returns null, not an
                // empty list, when no names are set.
                if (legacyTxtsList != null && legacyTxtsList.Count > 0)
                {
                    // Each name is used as an EnumerateFiles search pattern in the top directory
                    // only. A file that exists there is matched, and a name already moved finds
                    // nothing. If two settings share the same file name, the path is added twice.
                    legacyTxtsList.ForEach(f => filesToMove.AddRange(System.IO.Directory.EnumerateFiles(Defaults.defaultToolboxPath, f)));
                    // filesToMove is never null here; only the count decides whether anything is
                    // moved.
                    if (filesToMove != null && filesToMove.Count > 0)
                    {
                        // Moves the matched text files into the text directory and keeps their
                        // file names. A file already there with the same name is replaced.
                        MoveLegacyFiles(filesToMove, Defaults.txtsDefaultPath);
                        // Emptied so the json pass starts with only its own matches.
                        filesToMove.Clear();
                    }
                }
                // Same null guard as the text pass, because BuildLegacyJsonFileNames also returns
                // null when the list is empty.
                if (legacyJsonList != null && legacyJsonList.Count > 0)
                {
                    // Looks for each "<category>.json" directly in the toolbox directory. Files
                    // already moved to the config directory are not found there.
                    legacyJsonList.ForEach(f => filesToMove.AddRange(System.IO.Directory.EnumerateFiles(Defaults.defaultToolboxPath, f)));
                    // Moving and reloading happen only when at least one category file was
                    // actually found in the old location.
                    if (filesToMove != null && filesToMove.Count > 0)
                    {
                        // Moves the category settings files into the config directory, replacing
                        // any file of the same name that is already there.
                        MoveLegacyFiles(filesToMove, Defaults.configDefaultPath);
                        // Cleared for consistency with the text pass; the list is not used again
                        // after this.
                        filesToMove.Clear();
                        // The steps below read and save the settings, so the moved file is read first.
                        ((IReloadable)ZenteZoPlugin.PluginSettings).Reload();
                    }
                }
                // Uses the flag captured before the moves. The per-user home files are handled
                // separately because they sit in a subdirectory and go to their own destination.
                if (obsoleteDirPresent)
                {
                    // A separate list keeps the home files apart from the config moves above.
                    List<string> userHomesList = new List<string>();
                    // The same path the presence flag was computed from.
                    string pathTemp = System.IO.Path.Combine(Defaults.defaultToolboxPath, "UserHomes");
                    // Takes only *.json files at the top of UserHomes. Other files and
                    // subdirectories stay where they are.
                    userHomesList.AddRange(System.IO.Directory.EnumerateFiles(pathTemp, "*.json"));
                    // The list is new and never null. An empty UserHomes directory skips the move
                    // and goes straight to the delete check.
                    if (userHomesList != null && userHomesList.Count > 0)
                    {
                        // Moves each home file to the user homes directory under the same name,
                        // replacing any file of that name already there.
                        MoveLegacyFiles(userHomesList, Defaults.jsonDefaultUserHomesPath);
                        // Cleared after the move; the list is not read again.
                        userHomesList.Clear();
                    }
                    // GetFileSystemEntries counts both files and subdirectories. Directory.Delete
                    // without the recursive flag throws on a non-empty directory, so the directory
                    // is removed only when nothing remains. A home file whose move failed keeps
                    // the directory, and the step runs again on the next start.
                    if (System.IO.Directory.GetFileSystemEntries(pathTemp).Length == 0)
                    {
                        // A failed delete is only reported. The directory is then seen again on
                        // the next start and retried.
                        try
                        {
                            // Non-recursive delete; the emptiness check above makes sure this is
                            // allowed.
                            System.IO.Directory.Delete(pathTemp);
                        }
                        catch (Exception e)
                        {
                            // Reports the full path of the directory that could not be removed,
                            // together with the exception message.
                            Errors.ErrorConsole("Unable to delete obsolete directory: " + pathTemp, null, e.Message);
                        }
                    }
                }

                //rules module change
                if (Defaults.version >= new Version(1, 7, 6))
                {
                    // Reads the rules section after the settings reload above, so values from a
                    // just-moved settings file are seen.
                    var storeRulesData = ZenteZoPlugin.PluginSettings.Get<RulesStorage>("RulesModule");
                    // Only null counts as missing; an empty string is kept as it is. Saving
                    // happens once, and only when at least one value was changed.
                    if (storeRulesData.FileName == null || storeRulesData.PassPhrase == null)
                    {
                        // Each field is checked on its own, so an existing file name survives when
                        // only the passphrase is null.
                        if (storeRulesData.FileName == null)
                        {
                            // The default file name is set after the text files were moved. A
                            // rules file that had no configured name therefore took no part in
                            // that move.
                            storeRulesData.FileName = "Rules.txt";
                        }
                        // Same rule for the passphrase: it is filled only when null.
                        if (storeRulesData.PassPhrase == null)
                        {
                            // A fixed default passphrase, used until an admin sets another through
                            // the rules commands.
                            storeRulesData.PassPhrase = "supersecret";
                        }
                        // Writes the rules section back, so later starts find both values set and
                        // skip this block.
                        Files.SaveRulesSettings(storeRulesData);
                    }
                }
                // UserHomesModule change;
                if (Defaults.version >= new Version(1, 8, 4))
                {
                    // Reads the home teleport section after the settings reload, like the rules
                    // step.
                    var storeHomesData = ZenteZoPlugin.PluginSettings.Get<UserHomesStorage>("HomeTeleportModule");
                    // Only exactly zero is treated as unset. For example, calories 0 and currency
                    // 50 become calories 200 and currency 50, saved once. A negative value is left
                    // unchanged.
                    if (storeHomesData.CostCaloriesAmount == 0 || storeHomesData.CostGlobalCurrencyAmount == 0)
                    {
                        // Checked separately, so a configured calories amount is never
                        // overwritten.
                        if (storeHomesData.CostCaloriesAmount == 0)
                        {
                            // Default calories cost used when the stored amount is zero.
                            storeHomesData.CostCaloriesAmount = 200;
                        }
                        // Checked separately from calories for the same reason.
                        if (storeHomesData.CostGlobalCurrencyAmount == 0)
                        {
                            // Default global currency cost used when the stored amount is zero.
                            storeHomesData.CostGlobalCurrencyAmount = 100;
                        }
                        // Saved only when at least one amount was replaced. A stored zero does not
                        // survive this step on any later start.
                        Files.SaveHomeTeleportSettings(storeHomesData);
                    }
                }
                // GeneralSettingsModule fix
                if (Defaults.version >= new Version(1, 8, 8))
                {
                    // Reads the general settings section under the "GeneralSettings" key.
                    var storeGenSettings = ZenteZoPlugin.PluginSettings.Get<GeneralSettingsStorage>("GeneralSettings");
                    // Both null and the string "0" are replaced with "Disabled"; an empty string
                    // or any other value is kept.
                    if (storeGenSettings.ServerOwnerSteamID == null || storeGenSettings.ServerOwnerSteamID == "0")
                    {
                        // Once it holds "Disabled", the condition is false on later starts, so the
                        // save below runs only once.
                        storeGenSettings.ServerOwnerSteamID = "Disabled";

                        // Saves the general settings section right away.
                        Files.SaveGeneralSettings(storeGenSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the given command definitions into the stored permissions. PatchExistingCommands
        /// runs first and may save the running list. The stored list is then read, missing names
        /// are appended, and OrderCommandPersmissions sorts and writes the result. Stored commands
        /// that are missing from the given list are kept; this method only adds.
        /// </summary>
        public static void CheckCmdUpdates(List<Command> updatedCommsList)
        {
            // Runs before the stored list is read, so its renames of permission groups and
            // removals are done before the merge.
            PatchExistingCommands();

            // The list held under "CommandsModule"; new entries are appended to it directly.
            List<Command> allCmds = ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule").PermissionLevels;

            // Uses exact, case-sensitive comparison. A stored name that differs only in case
            // counts as missing, and a second entry is added for it.
            bool any = updatedCommsList.Any(d => !allCmds.Any(d2 => d2.CommandName == d.CommandName));

            // The else branch only logs, and the ordering step below runs in both cases.
            if (any)
            {
                // ToList builds the whole difference before anything is added, so the Add calls
                // cannot affect the filter. If the given list holds an absent name twice, both
                // copies are added.
                List<Command> diff = updatedCommsList.Where(p => !allCmds.Any(p2 => p2.CommandName == p.CommandName)).ToList();
                // Appends the definitions as they are, with their default permission groups and
                // descriptions.
                diff.ForEach(b => allCmds.Add(b));
                // Wraps the extended list for storage under the command permissions key.
                PermissionsStorage perStorage = new PermissionsStorage(allCmds);

                // Replaces the stored section in memory. The file write follows in
                // OrderCommandPersmissions.
                ZenteZoPlugin.CommandPermissions.Set("CommandsModule", perStorage);
                foreach (Command cmd in diff)
                {
                    // One console line per added command, in the order of the given list.
                    Text.WriteLine("Plugin update added new command: " + cmd.CommandName + " to the config.");
                }
            }
            else
            {
                // Printed when every given name is already stored.
                Text.WriteLine("All commands in config up to date.");
            }

            // Runs on both branches, so every call rewrites the command permissions file and
            // replaces the running list, even when nothing was added.
            OrderCommandPersmissions();
        }

        /// <summary>
        /// Sorts the stored command list by name, puts the sorted list in
        /// ZenteZoPlugin.commandsWithLevelsList, and saves it to file.
        /// </summary>
        private static void OrderCommandPersmissions()
        {
            // OrderBy with the default string comparer is culture-sensitive, not ordinal. For
            // example, "welbeto-sameIP" sorts before "welbeto-SendPopUp" because 'a' comes before
            // 'e'. An ordinal sort would place it after every name that continues with an
            // upper-case letter. Equal names keep their stored order.
            List<Command> alphabeticOrdered = ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule").PermissionLevels.OrderBy(c => c.CommandName).ToList();
            // Wraps the sorted list for saving.
            PermissionsStorage pStorage = new PermissionsStorage(alphabeticOrdered);
            // The running list takes the sorted order too, as the file now holds it.
            ZenteZoPlugin.commandsWithLevelsList = alphabeticOrdered;

            // Writes the sorted storage, so the file holds the same order as the running list.
            Files.SaveCommandPermissions(pStorage);
        }

        /// <summary>
        /// Edits ZenteZoPlugin.commandsWithLevelsList in place for version-specific changes, and
        /// saves after each change that found something to act on.
        /// </summary>
        private static void PatchExistingCommands()
        {
            // Matches only the exact string "1.3.4"; on any other version this step does nothing.
            if (Defaults.versionString == "1.3.4")
            {
                // Finds MotdShow and Rules entries that are still at Moderator. FindAll returns a
                // new list, but its items are the same Command objects, so the assignment below
                // changes the running list itself.
                List<Command> commandsToCheck = ZenteZoPlugin.commandsWithLevelsList.FindAll(a => a.CommandName == "welbeto-MotdShow" || a.CommandName == "welbeto-Rules").FindAll(c => c.PermissionLevel == Permissions.PermissionGroup.Moderator);

                // FindAll never returns null; an empty result means both commands already have
                // another level, and nothing is saved.
                if (commandsToCheck != null && commandsToCheck.Count > 0)
                {
                    // Goes through at most the matched entries, which may include duplicates of
                    // either name.
                    foreach (Command cmd in commandsToCheck)
                    {
                        // Command is a reference type, so this changes the entry held in
                        // commandsWithLevelsList.
                        cmd.PermissionLevel = Permissions.PermissionGroup.User;
                        // Logs one line per changed command, so the console shows exactly which
                        // ones moved to User.
                        Text.WriteLine(Text.Con("Update patched command ", cmd.CommandName, " permission level to User. Refer to patchnotes for more info."));
                    }
                    // Saves once, after every matched entry has been changed.
                    Files.SaveCommandPermissions();
                }
            }

            // Also an exact version match. On later versions an old "welbeto-RefundSpecPoints"
            // entry is not removed by this step.
            if (Defaults.versionString == "1.5.0")
            {
                // Name of the entry that this step removes from the running list.
                string deletedCmd = "welbeto-RefundSpecPoints";
                // The match ignores case. Find returns only the first match, so a second stored
                // copy of the name would stay.
                Command cmdToRem = ZenteZoPlugin.commandsWithLevelsList.Find(a => a.CommandName.Equals(deletedCmd, StringComparison.OrdinalIgnoreCase));
                // Find returns null when the name is absent, so nothing is removed or saved in
                // that case.
                if (cmdToRem != null)
                {
                    // Removes that single entry from the running list.
                    ZenteZoPlugin.commandsWithLevelsList.Remove(cmdToRem);
                    // Tells the owner that this command is no longer in the config.
                    Text.WriteLine(Text.Con("Obsolete command ", deletedCmd, " has been removed from config."));
                    // Second console line of the same notice.
                    Text.WriteLine("Refer to patchnotes for details.");
                    // Saves straight after the removal.
                    Files.SaveCommandPermissions();
                }
            }
            // Unlike the two steps above, this one runs on 1.8.0 and every later version. Once the
            // entry is gone, Find returns null and nothing is saved.
            if (Defaults.version >= new Version(1, 8, 0))
            {
                // Name of the entry that this step removes from the running list.
                string deletedCmd = "welbeto-ChangeOwner";
                // Case-insensitive first match, as in the step above.
                Command cmdToRem = ZenteZoPlugin.commandsWithLevelsList.Find(a => a.CommandName.Equals(deletedCmd, StringComparison.OrdinalIgnoreCase));
                // Skips the removal, the log and the save when the entry is absent.
                if (cmdToRem != null)
                {
                    // Removes one entry; any further copy with the same name stays until the next
                    // start.
                    ZenteZoPlugin.commandsWithLevelsList.Remove(cmdToRem);
                    // Reports the removal on the console.
                    Text.WriteLine(Text.Con("Obsolete command ", deletedCmd, " has been removed from config."));
                    // Second console line of the same notice.
                    Text.WriteLine("Refer to patchnotes for details.");
                    // Saves after the removal.
                    Files.SaveCommandPermissions();
                }
            }
        }
        /// <summary>
        /// Collects the configured file names of the rules, MOTD and changelog sections, each only
        /// when set. Returns null instead of an empty list when none is set, which is why callers
        /// check for null.
        /// </summary>
        private static List<string> BuildLegacyTxtFilesNames()
        {
            // Section "RulesModule". Its FileName, if set, takes part in the text file move.
            RulesStorage rulesStore = ZenteZoPlugin.PluginSettings.Get<RulesStorage>("RulesModule");
            // Section "MotdModule", used the same way as the rules section.
            MotdStorage motdStore = ZenteZoPlugin.PluginSettings.Get<MotdStorage>("MotdModule");
            // Section "ServerChangelogModule", used the same way.
            ServerChangelogStorage changelog = ZenteZoPlugin.PluginSettings.Get<ServerChangelogStorage>("ServerChangelogModule");

            // Holds up to three names, in the order rules, MOTD, changelog.
            var list = new List<string>();

            // Skips a missing section as well as a null or empty name, so no empty search pattern
            // reaches EnumerateFiles.
            if (rulesStore != null && rulesStore.FileName != null && rulesStore.FileName.Length > 0)
            {
                // The name is stored as it is and later used as a search pattern.
                list.Add(rulesStore.FileName);
            }
            // The same checks for the MOTD section.
            if (motdStore != null && motdStore.FileName != null && motdStore.FileName.Length > 0)
            {
                // Adds the MOTD file name.
                list.Add(motdStore.FileName);
            }
            // The same checks for the changelog section.
            if (changelog != null && changelog.FileName != null && changelog.FileName.Length > 0)
            {
                // Adds the changelog file name.
                list.Add(changelog.FileName);
            }
            // A non-empty list is returned; the empty case falls through to null.
            if (list.Count > 0)
            {
                // Holds between one and three names.
                return list;
            }
            // None of the three sections has a file name set.
            return null;
        }

        /// <summary>
        /// Turns each settings category name into the file name it is stored under, for example
        /// category "X" into "X.json". Returns null when there are no categories.
        /// </summary>
        private static List<string> BuildLegacyJsonFileNames()
        {
            // Holds one entry per category, in the order of Defaults.configSettingsCategories.
            List<string> jsons = new List<string>();

            // Uses List.ForEach over the categories. Duplicate category names give duplicate file
            // names.
            Defaults.configSettingsCategories.ForEach(s =>
            {
                // Only appends the extension; the name is not checked or changed in any other way.
                jsons.Add(s + ".json");
            });
            // The count is not zero whenever at least one category exists.
            if (jsons.Count > 0)
            {
                // Returns the file names of all categories.
                return jsons;
            }
            // There are no categories, and the caller skips the json pass.
            return null;
        }

        /// <summary>
        /// Creates the destination directory if needed, then moves each file there under its own
        /// name, replacing any file of the same name. Each file has its own try, so one failure
        /// does not stop the rest. If a path appears twice in the list, the second move finds no
        /// source and is only reported as an error.
        /// </summary>
        private static void MoveLegacyFiles(List<string> files, string destinationDirectory)
        {
            // Creates the destination only when it does not exist; an existing directory is used
            // as it is.
            if (!System.IO.Directory.Exists(destinationDirectory))
            {
                // A failure to create the directory is reported, but the loop still runs and each
                // move then fails and is reported on its own.
                try
                {
                    // CreateDirectory also creates any missing parent directories.
                    System.IO.Directory.CreateDirectory(destinationDirectory);
                }
                catch (Exception e)
                {
                    // Reports which directory could not be created, together with the exception.
                    Errors.ErrorConsoleCreateDirectory(destinationDirectory, e);
                }
            }

            // Processes the paths in list order. Within one call they all come from one source
            // directory, so no two of them share a file name unless a path is repeated.
            foreach (var file in files)
            {
                // Per-file try, so an error on one file is logged and the loop goes on to the
                // next.
                try
                {
                    // Keeps only the file name; the source directory is not carried over to the
                    // destination.
                    string fileNameFromPath = System.IO.Path.GetFileName(file);
                    // The same name is used in the destination directory.
                    string destinationPath = System.IO.Path.Combine(destinationDirectory, fileNameFromPath);
                    // File.Move throws when the target exists, so an existing target is deleted
                    // first, and the file from the old location wins.
                    if (System.IO.File.Exists(destinationPath))
                    {
                        // Removes the file already in the new location; its content is lost even
                        // if the move then fails.
                        System.IO.File.Delete(destinationPath);
                    }
                    // After this, the file no longer exists in the old location, so later starts
                    // do not find it there again.
                    System.IO.File.Move(file, destinationPath);
                    // Holds the shared console lock across the five writes, so other code that
                    // takes the same lock cannot interleave text in the middle of this line.
                    lock (ZenteZoPlugin.threadConsoleWriterLocker)
                    {
                        // Green prefix that marks the line as coming from the updater.
                        Text.Write(ConsoleColor.Green, "[Updater] ", false);
                        // The moved file name, in white.
                        Text.Write(false, ConsoleColor.White, fileNameFromPath, false);
                        // First yellow piece of the message text.
                        Text.Write(false, ConsoleColor.Yellow, " in old location ", false);
                        // Second yellow piece, written straight after the first.
                        Text.Write(false, ConsoleColor.Yellow, "moving to ", false);
                        // The destination directory, in white; WriteLine ends the console line.
                        Text.WriteLine(false, ConsoleColor.White, destinationDirectory, false);
                    }
                    // The same event goes to the log file, written outside the console lock.
                    Log.LogMe("Found config file: ", fileNameFromPath, " in old location. Moving to: ", destinationDirectory);
                }
                catch (Exception e)
                {
                    // Reports only the file name and the exception message, not the full source or
                    // destination path.
                    Errors.ErrorConsole("There was an error moving your file: " + System.IO.Path.GetFileName(file) , null, e.Message);
                }
            }
        }
    }
}
