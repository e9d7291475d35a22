/*
 * Holds the built-in catalogue of chat commands. For every command there is a string constant for
 * its name and a matching constant for its help text. One static list binds each name to a default
 * PermissionGroup level, that text and a Tag category. The static SetCommandDescriptionTag method
 * takes a target list and a source list and copies Description and TypeTag from source entries
 * onto target entries with the same CommandName, leaving the target's PermissionLevel as it was.
 * The nested Tag enum supplies the categories that the list entries carry.
 */
using ZenteZo.Entities;
using PermissionGroup = ZenteZo.Permissions.PermissionGroup;
using System.Collections.Generic;
using System.Linq;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Everything except defaultTag is static or const, so the catalogue is reached through the
    /// class name. The list is built once by the static field initializer, which runs before the
    /// first use of a static member. Reading a const does not trigger that initializer, because
    /// const values are compiled into the caller.
    /// </summary>
    public class CommandDescriptions
    {
        /// <summary>
        /// The command names come first. The quoted value, not the identifier, is what the list
        /// stores in CommandName and what SetCommandDescriptionTag compares, so changing a value
        /// makes the entry stop matching target entries that still carry the old text. Being const,
        /// each value is copied into compiled callers at build time, so other assemblies see a
        /// changed value only after they are rebuilt. Every name below starts with the same
        /// 'welbeto-' prefix.
        /// </summary>
        public const string CommandWelbetoAddModeratorName = "welbeto-AddModerator";
        public const string CommandWelbetoRemoveModeratorName = "welbeto-RemoveModerator";
        public const string CommandWelbetoBanName = "welbeto-Ban";
        public const string CommandWelbetoKickName = "welbeto-Kick";
        /// <summary>
        /// Stored as the short form 'welbeto-ListMods'; that text, not the identifier's wording, is
        /// what gets compared.
        /// </summary>
        public const string CommandWelbetoListModeratorsName = "welbeto-ListMods";
        public const string CommandWelbetoListAllUsersName = "welbeto-ListAll";
        /// <summary>
        /// Its entry is one of the two tagged General, and it is open to User level.
        /// </summary>
        public const string CommandWelbetoHelpName = "welbeto-Help";
        public const string CommandWelbetoResetPlayerName = "welbeto-ResetPlayer";
        public const string CommandWelbetoReloadName = "welbeto-Reload";
        /// <summary>
        /// Stored as 'welbeto-AllowedComms', not 'welbeto-Allowed', so the two words do not line up
        /// with the identifier.
        /// </summary>
        public const string CommandWelbetoAllowedName = "welbeto-AllowedComms";
        public const string CommandWelbetoGiveSkillPointsName = "welbeto-GiveSkillPoints";
        public const string CommandWelbetoGiveSpecPointName = "welbeto-GiveSpecPoint";
        public const string CommandWelbetoClaimPlotName = "welbeto-ClaimPlot";
        /// <summary>
        /// Stored as 'welbeto-IssueWarn', with the shortened last word.
        /// </summary>
        public const string CommandWelbetoIssueWarningName = "welbeto-IssueWarn";
        public const string CommandWelbetoUnclaimName = "welbeto-Unclaim";
        /// <summary>
        /// Its list entry is at Moderator level under Tag.Player, beside the ban and kick entries.
        /// </summary>
        public const string CommandWelbetoWorkName = "welbeto-Work";
        /// <summary>
        /// Names are compared whole, so the 'welbeto-Teleport' prefix shared with the next three
        /// names causes no overlap: 'welbeto-Teleport' matches only itself and never
        /// 'welbeto-TeleportAtoB'.
        /// </summary>
        public const string CommandWelbetoTeleportName = "welbeto-Teleport";
        public const string CommandWelbetoTeleportToSomeoneName = "welbeto-TeleportToSomeone";
        public const string CommandWelbetoTeleportAtoBName = "welbeto-TeleportAtoB";
        /// <summary>
        /// Stored as 'welbeto-TeleportTargetTo', without the 'Loc' that ends the identifier.
        /// </summary>
        public const string CommandWelbetoTeleportTargetToLocName = "welbeto-TeleportTargetTo";
        public const string CommandWelbetoFlyName = "welbeto-Fly";
        public const string CommandWelbetoSetSpawnName = "welbeto-SetSpawn";
        public const string CommandWelbetoDeleteContractName = "welbeto-DeleteContract";
        public const string CommandWelbetoSetPermissionName = "welbeto-SetPermission";
        /// <summary>
        /// The stored text has an upper-case 'OK' while the identifier ends in 'Ok'. The comparison
        /// in SetCommandDescriptionTag is case-sensitive, so an entry named
        /// 'welbeto-AnnouncePopUpOk' would not match this one.
        /// </summary>
        public const string CommandWelbetoAnnouncePopUpOkName = "welbeto-AnnouncePopUpOK";
        public const string CommandWelbetoAnnouncePopUpName = "welbeto-AnnouncePopUp";
        public const string CommandWelbetoAnnounceName = "welbeto-Announce";
        /// <summary>
        /// The MOTD names put 'Motd' first ('welbeto-MotdEnable', 'welbeto-MotdDisable') where the
        /// identifiers put it last. Later ones shorten words, as in 'welbeto-MotdSetMsg' and
        /// 'welbeto-MotdShow'.
        /// </summary>
        public const string CommandWelbetoEnableMotdName = "welbeto-MotdEnable";
        public const string CommandWelbetoDisableMotdName = "welbeto-MotdDisable";
        public const string CommandWelbetoMotdShowAsPopUpName = "welbeto-MotdShowPopUp";
        public const string CommandWelbetoMotdShowInChatName = "welbeto-MotdShowInChat";
        public const string CommandWelbetoMotdSetMessageName = "welbeto-MotdSetMsg";
        public const string CommandWelbetoMotdShowCurrentName = "welbeto-MotdShow";
        public const string CommandWelbetoMotdSetTitleName = "welbeto-MotdSetTitle";
        public const string CommandWelbetoRulesName = "welbeto-Rules";
        public const string CommandWelbetoSetRulesName = "welbeto-SetRules";
        /// <summary>
        /// Stored as 'welbeto-UserCurrencies', which shares no words with the identifier apart from
        /// the prefix.
        /// </summary>
        public const string CommandWelbetoAccountsWithCurrencyName = "welbeto-UserCurrencies";
        public const string CommandWelbetoUserBankAccountsName = "welbeto-UserBankAccounts";
        public const string CommandWelbetoUserDeductAccountName = "welbeto-DeductAccount";
        /// <summary>
        /// The two destroy commands are stored as 'welbeto-ZeroOutCurrency' and
        /// 'welbeto-ZeroOutCredits'. The credits entry starts at PermissionGroup.Disabled and the
        /// currency entry at Admin.
        /// </summary>
        public const string CommandWelbetoDestroyCurrencyName = "welbeto-ZeroOutCurrency";
        public const string CommandWelbetoDestroyPersonalCreditName = "welbeto-ZeroOutCredits";
        public const string CommandWelbetoSendPopUpPlayerName = "welbeto-SendPopUp";
        public const string CommandWelbetoAddAccountManagerName = "welbeto-AddAccountManager";
        public const string CommandWelbetoRemoveAccountManagerName = "welbeto-RemoveAccountManager";
        public const string CommandWelbetoAddAccountUserName = "welbeto-AddAccountUser";
        public const string CommandWelbetoRemoveAccountUserName = "welbeto-RemoveAccountUser";
        public const string CommandWelbetoCreateAccountName = "welbeto-CreateAccount";
        public const string CommandWelbetoDeleteAccountName = "welbeto-DeleteAccount";
        public const string CommandWelbetoSetAccountOwnerName = "welbeto-SetAccountOwner";
        /// <summary>
        /// Stored as 'welbeto-LawBanCurrency'; it is the one name whose entry uses Tag.Legal.
        /// </summary>
        public const string CommandWelbetoBanCurrencyLawName = "welbeto-LawBanCurrency";
        public const string CommandWelbetoSetJobLevelName = "welbeto-SetJobLevel";
        /// <summary>
        /// Stored as 'welbeto-ResetJob', dropping the 'Level' that the identifier carries.
        /// </summary>
        public const string CommandWelbetoResetJobLevelName = "welbeto-ResetJob";
        public const string CommandWelbetoResetTalentsName = "welbeto-ResetTalents";
        public const string CommandWelbetoAddToDeedName = "welbeto-AddToDeed";
        public const string CommandWelbetoRemoveFromDeedName = "welbeto-RemoveFromDeed";
        public const string CommandWelbetoRepairAllRoomsName = "welbeto-RepairAllRooms";
        public const string CommandWelbetoUnclaimAbandonedName = "welbeto-UnclaimAbandoned";
        /// <summary>
        /// The timer-message names mix word orders. 'welbeto-SetTimerMsg' and 'welbeto-DelTimerMsg'
        /// lead with the verb, 'welbeto-TimerMsgEnable' puts it last, and the reload name is
        /// 'welbeto-ConfigTimersReload'. All eight share Tag.TimerMessages in the list.
        /// </summary>
        public const string CommandWelbetoSetTimerMsgName = "welbeto-SetTimerMsg";
        public const string CommandWelbetoDeleteTimerMsgName = "welbeto-DelTimerMsg";
        public const string CommandWelbetoEnableTimerMsgName = "welbeto-TimerMsgEnable";
        public const string CommandWelbetoDisableTimerMsgName = "welbeto-TimerMsgDisable";
        public const string CommandWelbetoChangeDefTimerMsgName = "welbeto-ChangeDefTimerMsg";
        /// <summary>
        /// Stored as 'welbeto-ChangeRunningTimerMsg', spelling out 'Running' in full.
        /// </summary>
        public const string CommandWelbetoChangeRunTimerMsgName = "welbeto-ChangeRunningTimerMsg";
        public const string CommandWelbetoCheckTimersName = "welbeto-CheckTimers";
        public const string CommandWelbetoReloadTimersName = "welbeto-ConfigTimersReload";
        public const string CommandWelbetoSetTimeName = "welbeto-SetTime";
        /// <summary>
        /// The IP log switches keep 'IpLog' in their stored names, while the CSV pair below does
        /// not.
        /// </summary>
        public const string CommandWelbetoIpLoggingEnableName = "welbeto-IpLogEnable";
        public const string CommandWelbetoIpLoggingDisableName = "welbeto-IpLogDisable";
        /// <summary>
        /// Stored as 'welbeto-CSVEnable' and 'welbeto-CSVDisable', without an 'IpLog' part, though
        /// all four logging switches share Tag.Connections.
        /// </summary>
        public const string CommandWelbetoIpLoggingCSVEnableName = "welbeto-CSVEnable";
        public const string CommandWelbetoIpLoggingCSVDisableName = "welbeto-CSVDisable";
        public const string CommandWelbetoHomeTimerEnableName = "welbeto-HomeTimerEnable";
        public const string CommandWelbetoHomeTimerDisableName = "welbeto-HomeTimerDisable";
        public const string CommandWelbetoHomeTimerResetName = "welbeto-HomeTimerReset";
        public const string CommandWelbetoHomeTimerResetAllName = "welbeto-HomeTimerResetAll";
        public const string CommandWelbetoSetHomeName = "welbeto-SetHome";
        /// <summary>
        /// Stored as 'welbeto-GoHome'. Several help texts below spell this command out as literal
        /// text instead of using this constant, so changing this value leaves them naming the old
        /// command.
        /// </summary>
        public const string CommandWelbetoTeleportHomeName = "welbeto-GoHome";
        /// <summary>
        /// Stored as 'welbeto-SetHomeTimer'; the word order differs from the identifier.
        /// </summary>
        public const string CommandWelbetoSetTimerHomeName = "welbeto-SetHomeTimer";
        public const string CommandWelbetoCheckIpName = "welbeto-IP";
        /// <summary>
        /// 'welbeto-IP' and 'welbeto-sameIP' differ in letter case from the identifiers and from
        /// each other. Under the case-sensitive comparison, 'welbeto-SameIP' would not match this
        /// name.
        /// </summary>
        public const string CommandWelbetoCheckSameIPName = "welbeto-sameIP";
        /// <summary>
        /// Stored as 'welbeto-GoSpawn'. Its entry is under Tag.Home and starts at
        /// PermissionGroup.Disabled, while the GoHome entry is at User level.
        /// </summary>
        public const string CommandWelbetoTeleportSpawnName = "welbeto-GoSpawn";
        /// <summary>
        /// Each scheduled-message name is 'welbeto-Scheduled' followed by one word; the one that
        /// changes the trigger time is 'welbeto-ScheduledTime'.
        /// </summary>
        public const string CommandWelbetoEnableScheduledMsgName = "welbeto-ScheduledEnable";
        public const string CommandWelbetoDisableScheduledMsgName = "welbeto-ScheduledDisable";
        public const string CommandWelbetoListScheduledMsgName = "welbeto-ScheduledList";
        public const string CommandWelbetoSetScheduledMsgName = "welbeto-ScheduledSet";
        public const string CommandWelbetoDeleteScheduledMsgName = "welbeto-ScheduledDelete";
        public const string CommandWelbetoChangeTimeScheduledMsgName = "welbeto-ScheduledTime";
        /// <summary>
        /// Stored as 'welbeto-ShowLog' and 'welbeto-SetServerChangelog'; both entries start at
        /// PermissionGroup.Disabled.
        /// </summary>
        public const string CommandWelbetoServerLogName = "welbeto-ShowLog";
        public const string CommandWelbetoSetServerLogName = "welbeto-SetServerChangelog";
        /// <summary>
        /// The rules names share the 'welbeto-Rules' prefix and are all tagged Rules. This one and
        /// plain 'welbeto-Rules' are the only rules entries open to User level.
        /// </summary>
        public const string CommandWelbetoRulesAcceptName = "welbeto-RulesAccept";
        public const string CommandWelbetoRulesPlayersName = "welbeto-RulesPlayers";
        public const string CommandWelbetoRulesEnforceName = "welbeto-RulesEnforce";
        public const string CommandWelbetoRulesForcePassName = "welbeto-RulesForcePass";
        public const string CommandWelbetoRulesSetPassName = "welbeto-RulesSetPass";
        public const string CommandWelbetoRulesPreventClaimName = "welbeto-RulesPreventClaim";
        /// <summary>
        /// Declared among the rules names, but its list entry is tagged Property.
        /// </summary>
        public const string CommandWelbetoUnclaimPlayerName = "welbeto-UnclaimPlayer";
        public const string CommandWelbetoRulesShowPassName = "welbeto-RulesShowPass";
        public const string CommandWelbetoTransferAllClaimsName = "welbeto-TransferAllClaims";
        /// <summary>
        /// Stored as 'welbeto-Mute'. Its entry uses Tag.Chat rather than Tag.TemporaryActionBans,
        /// even though its help text speaks of a time span.
        /// </summary>
        public const string CommandWelbetoChatMuteName = "welbeto-Mute";
        public const string CommandWelbetoPreventTreeChopName = "welbeto-PreventChopping";
        /// <summary>
        /// Stored as 'welbeto-BanPlayerTemporary', with 'Temporary' last.
        /// </summary>
        public const string CommandWelbetoBanTempName = "welbeto-BanPlayerTemporary";
        public const string CommandWelbetoClearRubbleName = "welbeto-ClearRubble";
        public const string CommandWelbetoClearTreeDebrisName = "welbeto-ClearTreeDebris";
        public const string CommandWelbetoDebrisReportName = "welbeto-DebrisReport";
        public const string CommandWelbetoPreventMineName = "welbeto-PreventMining";
        public const string CommandWelbetoUnbanTempName = "welbeto-UnbanPlayerTemporary";
        /// <summary>
        /// Stored as 'welbeto-UnMute' with an upper-case M, so 'welbeto-Unmute' would not match
        /// under the case-sensitive comparison.
        /// </summary>
        public const string CommandWelbetoUnmuteName = "welbeto-UnMute";
        public const string CommandWelbetoAllowChoppingName = "welbeto-AllowChopping";
        public const string CommandWelbetoAllowMiningName = "welbeto-AllowMining";
        public const string CommandWelbetoAllowClaimingName = "welbeto-AllowClaiming";
        public const string CommandWelbetoPreventClaimingName = "welbeto-PreventClaiming";
        public const string CommandWelbetoPerDemographicName = "welbeto-PerDemographic";
        public const string CommandWelbetoTempBansListName = "welbeto-ListTempBans";
        public const string CommandWelbetoChangeDeedOwnerName = "welbeto-ChangeDeedOwner";
        /// <summary>
        /// Stored as 'welbeto-LogChat'. Its help text covers both enabling and disabling, so one
        /// name serves as the switch.
        /// </summary>
        public const string CommandWelbetoChatLogEnableName = "welbeto-LogChat";
        public const string CommandWelbetoHomeRequireCaloriesName = "welbeto-HomeRequireCalories";
        public const string CommandWelbetoHomeRequireCostName = "welbeto-HomeRequireCost";
        public const string CommandWelbetoHomeCostAmountName = "welbeto-HomeCostAmount";
        public const string CommandWelbetoHomeCaloriesAmountName = "welbeto-HomeCaloriesAmount";
        /// <summary>
        /// The single-vehicle forms put 'Vehicle' first ('welbeto-VehicleUnclaim',
        /// 'welbeto-VehicleClaim'), unlike 'welbeto-UnclaimAllPlayerVehicles'.
        /// </summary>
        public const string CommandWelbetoUnclaimVehicleName = "welbeto-VehicleUnclaim";
        public const string CommandWelbetoClaimVehicleName = "welbeto-VehicleClaim";
        public const string CommandWelbetoUnclaimPlayerVehiclesName = "welbeto-UnclaimAllPlayerVehicles";
        public const string CommandWelbetoVehiclesListPlayerName = "welbeto-VehiclesListPlayer";
        public const string CommandWelbetoVehiclesListName = "welbeto-VehiclesList";
        public const string CommandWelbetoVehiclesListUnownedName = "welbeto-VehiclesListUnowned";
        /// <summary>
        /// Declared between vehicle names, but its entry is tagged PlayerGroups and needs Admin.
        /// </summary>
        public const string CommandWelbetoListInactiveName = "welbeto-ListInactive";
        public const string CommandWelbetoVehiclesTransferAllName = "welbeto-VehiclesTransferAll";
        /// <summary>
        /// Stored as 'welbeto-TagConfigure' and 'welbeto-TagCheck'. Their entries use PlayerGroups,
        /// not Chat.
        /// </summary>
        public const string CommandWelbetoChatTagConfigureName = "welbeto-TagConfigure";
        public const string CommandWelbetoChatTagCheckName = "welbeto-TagCheck";
        /// <summary>
        /// Of the four minting rights entries, only 'welbeto-MintingRightsList' is open to User
        /// level; the other three need Admin.
        /// </summary>
        public const string CommandWelbetoMintingRightsRequireName = "welbeto-MintingRightsRequire";
        public const string CommandWelbetoMintingRightsGrantName = "welbeto-MintingRightsGrant";
        public const string CommandWelbetoMintingRightsRevokeName = "welbeto-MintingRightsRevoke";
        public const string CommandWelbetoMintingRightsListName = "welbeto-MintingRightsList";
        /// <summary>
        /// Stored as 'welbeto-TagCustomNameSet', with the verb last, while the clearing name ends
        /// in 'Clear'.
        /// </summary>
        public const string CommandWelbetoChatTagSetCustomNameName = "welbeto-TagCustomNameSet";
        public const string CommandWelbetoChatTagCustomNameClearName = "welbeto-TagCustomNameClear";
        /// <summary>
        /// The four marriage entries use Tag.Gameplay. Only 'welbeto-MarriagesAllow' needs Admin.
        /// </summary>
        public const string CommandWelbetoMarryName = "welbeto-Marry";
        public const string CommandWelbetoDivorceName = "welbeto-Divorce";
        public const string CommandWelbetoMarriagesAllowName = "welbeto-MarriagesAllow";
        public const string CommandWelbetoMarriagesListName = "welbeto-MarriagesList";
        public const string CommandWelbetoDrainUserBankAccountsName = "welbeto-DrainUserBankAccounts";

        /// <summary>
        /// The help texts follow. Each identifier is its name constant's identifier without the
        /// 'Name' suffix, and the two are joined only through the list below. The text goes into
        /// Command.Description and is what SetCommandDescriptionTag copies when that list is the
        /// source.
        /// </summary>
        public const string CommandWelbetoAddModerator = "Adds a new member to the Moderators Group.";
        public const string CommandWelbetoRemoveModerator = "Removes existing Moderator.";
        public const string CommandWelbetoBan = "Bans specifed Player.";
        public const string CommandWelbetoKick = "Kicks specified Player.";
        public const string CommandWelbetoListModerators = "Displays a list of all Moderators.";
        public const string CommandWelbetoListAllUsers = "Displays all Players, including those offline.";
        public const string CommandWelbetoHelp = "Displays all commands with permission levels and descriptions.";
        /// <summary>
        /// The text warns of a brief kick; the list gives this entry Admin level and Tag.Skills.
        /// </summary>
        public const string CommandWelbetoResetPlayer = "Resets progression and/or refunds specialty points. Causes brief kick.";
        public const string CommandWelbetoReload = "Reloads configuration files.";
        public const string CommandWelbetoAllowed = "Displays commands usable by the user's permission level.";
        public const string CommandWelbetoGiveSkillPoints = "Grants the target set amount of skill points.";
        public const string CommandWelbetoGiveSpecPoint = "Grants the reciever a specialization point.";
        public const string CommandWelbetoClaimPlot = "Changes the owner of the plot you stand on to specified user.";
        public const string CommandWelbetoIssueWarning = "Issues warning to a specified player.";
        public const string CommandWelbetoUnclaim = "Unlcaims plot you are standing on.";
        public const string CommandWelbetoWork = "Spends all calories of the specified player.";
        /// <summary>
        /// The text asks for an x,z pair, so the help names two coordinates and no y; the target
        /// form further down uses the same pair.
        /// </summary>
        public const string CommandWelbetoTeleport = "Teleport yourself to x,z coordinate.";
        public const string CommandWelbetoTeleportToSomeone = "Teleport yourself to other Player location.";
        public const string CommandWelbetoTeleportAtoB = "Teleport Player A to Player B location.";
        public const string CommandWelbetoTeleportTargetToLoc = "Teleport target Player to x,z coordinate.";
        public const string CommandWelbetoFly = "Toggles fly mode.";
        public const string CommandWelbetoSetSpawn = "Set Spawn to your current location.";
        public const string CommandWelbetoDeleteContract = "Delte specified contract ID.";
        /// <summary>
        /// The text tells users to set a command to Disable to turn it off. That matches
        /// PermissionGroup.Disabled, the level four entries in the list start at.
        /// </summary>
        public const string CommandWelbetoSetPermission = "Change or Set permission of the specified command. Set to Disable to turn off.";
        public const string CommandWelbetoAnnouncePopUpOk = "Send short server announcement in a window with a confirmation button.";
        public const string CommandWelbetoAnnouncePopUp = "Send longer server announcement in a resizable window.";
        public const string CommandWelbetoAnnounce = "Send server announcement into chat, no pop-ups will be generated.";
        public const string CommandWelbetoEnableMotd = "Enable Message of the Day.";
        public const string CommandWelbetoDisableMotd = "Disable Message of the Day.";
        /// <summary>
        /// This text and the next both say the setting accepts True or False.
        /// </summary>
        public const string CommandWelbetoMotdShowAsPopUp = "Change config: Show MOTD as PopUp window, accepts True or False.";
        public const string CommandWelbetoMotdShowInChat = "Change config: Show MOTD in chat, accepts True or False.";
        public const string CommandWelbetoMotdSetMessage = "Set MOTD message. Accepts colors and formatting.";
        public const string CommandWelbetoMotdShowCurrent = "Displays current MOTD.";
        public const string CommandWelbetoMotdSetTitle = "Sets title and header of the MOTD.";
        public const string CommandWelbetoRules = "Displays current server rules.";
        public const string CommandWelbetoSetRules = "Sets server rules.";
        public const string CommandWelbetoAccountsWithCurrency = "Lists all bank accounts containing specified currency.";
        public const string CommandWelbetoUserBankAccounts = "List all user's bank accounts with content.";
        public const string CommandWelbetoUserDeductAccount = "Deduct X amount of Y currency from z account";
        public const string CommandWelbetoDestroyCurrency = "Removes currency from circulation.";
        public const string CommandWelbetoDestroyPersonalCredit = "Removes starting credits from circulation.";
        public const string CommandWelbetoSendPopUpPlayer = "Sends an OK Pop-up message to a specified player.";
        public const string CommandWelbetoAddAccountManager = "Adds user as manager to bank account with ID";
        public const string CommandWelbetoRemoveAccountManager = "Removes user as manager from bank account with ID.";
        public const string CommandWelbetoAddAccountUser = "Adds user to bank account with ID.";
        public const string CommandWelbetoRemoveAccountUser = "Removes user from bank account with ID.";
        public const string CommandWelbetoCreateAccount = "Creates an account with specified name.";
        public const string CommandWelbetoDeleteAccount = "Deletes an account even if there is still currency on it.";
        public const string CommandWelbetoSetAccountOwner = "Manually set an account creator.";
        public const string CommandWelbetoBanCurrencyLaw = "Issues law preventing specified currency from being minted.";
        public const string CommandWelbetoSetJobLevel = "Sets skill level, it will kick user briefly if downgrading.";
        public const string CommandWelbetoResetJobLevel = "Resets skill level to starting state / unlearns it.";
        public const string CommandWelbetoResetTalents = "Resets Talents and allows to select them again.";
        public const string CommandWelbetoAddToDeed = "Adds user to current deed";
        public const string CommandWelbetoRemoveFromDeed = "Removes user from current deed";
        public const string CommandWelbetoRepairAllRooms = "Repairs all broken rooms. Warning: Heavy load on server!";
        /// <summary>
        /// X in the text stands for the day count the command takes; the entry is at Moderator
        /// level, not Admin.
        /// </summary>
        public const string CommandWelbetoUnclaimAbandoned = "Unclaim plots across the world where the owner hasn't logged in for X days";
        public const string CommandWelbetoSetTimerMsg = "Sets new timer message.";
        public const string CommandWelbetoDeleteTimerMsg = "Deletes existing timer message. Finds the target msg by its title.";
        public const string CommandWelbetoEnableTimerMsg = "Enables Timer Message Module.";
        public const string CommandWelbetoDisableTimerMsg = "Disables Timer Message Module.";
        public const string CommandWelbetoChangeDefTimerMsg = "Changes the degfault timer of the existing timer message.";
        public const string CommandWelbetoCheckTimers = "Checks currently enabled timers and their remaining time.";
        public const string CommandWelbetoReloadTimers = "Reloads timer messages configuration from files.";
        public const string CommandWelbetoChangeRunTimerMsg = "Changes the running timer of the existing timer message.";
        /// <summary>
        /// The 0-23 range is part of the help text only; no check in this class enforces it.
        /// </summary>
        public const string CommandWelbetoSetTime = "Sets specified hour (0-23).";
        public const string CommandWelbetoIpLoggingEnable = "Enables Connections and IP Logging Module.";
        public const string CommandWelbetoIpLoggingDisable = "Disables Connections and IP Logging Module.";
        public const string CommandWelbetoIpLoggingCSVEnable = "Enables CSV file creation for IP Logger.";
        public const string CommandWelbetoIpLoggingCSVDisable = "Disables CSV file creation for IP Logger.";
        /// <summary>
        /// These home texts name 'welbeto-GoHome' as literal text rather than through
        /// CommandWelbetoTeleportHomeName, so renaming that constant's value leaves them naming the
        /// old command.
        /// </summary>
        public const string CommandWelbetoHomeTimerEnable = "Enables cooldown timer for welbeto-GoHome command.";
        public const string CommandWelbetoHomeTimerDisable = "Disables cooldown timer for welbeto-GoHome command.";
        /// <summary>
        /// This text and the two home requirement texts further down embed &lt;color=yellow&gt;
        /// rich-text tags. Any place that prints Description without interpreting such tags shows
        /// them as written. This one also puts a leading slash before the command name.
        /// </summary>
        public const string CommandWelbetoSetTimerHome = "Sets timer for <color=yellow>/welbeto-GoHome</color> command.";
        public const string CommandWelbetoHomeTimerReset = "Reduces ongoing cooldown of user's timer to 0, so they can teleport again.";
        public const string CommandWelbetoHomeTimerResetAll = "Reduces active cooldown timers of all users to 0.";
        public const string CommandWelbetoSetHome = "Sets current location as your home.";
        public const string CommandWelbetoTeleportHome = "Teleports you to your set home location.";
        public const string CommandWelbetoCheckIp = "Displays player's IP Address.";
        public const string CommandWelbetoCheckSameIP = "Checks if there are characters sharing same IP Address.";
        public const string CommandWelbetoTeleportSpawn = "Teleports you to the set spawn location on server.";
        public const string CommandWelbetoEnableScheduledMsg = "Enables scheduled messages module.";
        public const string CommandWelbetoDisableScheduledMsg = "Disables scheduled messages module.";
        public const string CommandWelbetoListScheduledMsg = "Lists currently stored scheduled messages and their settings.";
        public const string CommandWelbetoSetScheduledMsg = "Sets new scheduled message.";
        public const string CommandWelbetoDeleteScheduledMsg = "Deletes selected scheduled message.";
        public const string CommandWelbetoChangeTimeScheduledMsg = "Changes the time at which scheduled message will trigger.";
        public const string CommandWelbetoServerLog = "View current server changes log.";
        /// <summary>
        /// The text itself advises editing the changelog in its file; the entry starts at
        /// PermissionGroup.Disabled.
        /// </summary>
        public const string CommandWelbetoSetServerLog = "Sets server changelog. It is better to edit it directly in the file.";
        public const string CommandWelbetoRulesAccept = "Accept or Reject server rules.";
        public const string CommandWelbetoRulesPlayers = "List players who haven't accepted server rules.";
        public const string CommandWelbetoRulesEnforce = "Set enforce server rules acceptance to true or false.";
        public const string CommandWelbetoRulesForcePass = "Set Require server passphrase for rules acceptance to true or false. ";
        /// <summary>
        /// The text asks for a string argument; the matching display command,
        /// 'welbeto-RulesShowPass', is at Admin level.
        /// </summary>
        public const string CommandWelbetoRulesSetPass = "Set server secret passphrase (requires string)";
        public const string CommandWelbetoRulesPreventClaim = "Prevent players who haven't accepted server rules from claiming land.";
        public const string CommandWelbetoUnclaimPlayer = "Unclaim specified player's property.";
        public const string CommandWelbetoRulesShowPass = "Displays current passphrase set for server rules.";
        public const string CommandWelbetoTransferAllClaims = "Transfers all land claims from Player A to Player B.";
        /// <summary>
        /// Each timed restriction here has a lifting counterpart further down: Unmute, UnbanTemp,
        /// AllowChopping, AllowMining and AllowClaiming.
        /// </summary>
        public const string CommandWelbetoChatMute = "Mutes player from the chat for specified amount of time.";
        public const string CommandWelbetoPreventTreeChop = "Prevents player from chopping trees for specified amount of time.";
        public const string CommandWelbetoBanTemp = "Bans player from the server for specified amount of time.";
        public const string CommandWelbetoClearRubble = "Removes all mining leftovers, rubble from the server.";
        public const string CommandWelbetoClearTreeDebris = "Removes tree debris from the server, including stumps.";
        public const string CommandWelbetoDebrisReport = "Generates report on mining rubble, stumps and tree debris numbers on server.";
        public const string CommandWelbetoPreventMine = "Prevents player from mining for specified amount of time.";
        public const string CommandWelbetoUnbanTemp = "Retracts temporary ban issued against the player.";
        public const string CommandWelbetoUnmute = "Allows player to use the chat again.";
        public const string CommandWelbetoAllowChopping = "Retracts temporary chopping ban issued against specified player.";
        public const string CommandWelbetoAllowMining = "Retracts temporary mining ban issued against specified player.";
        public const string CommandWelbetoAllowClaiming = "Allows specified player to claim land, retractig the prevention.";
        public const string CommandWelbetoPreventClaiming = "Prevents player from claiming land for specified amount of time.";
        public const string CommandWelbetoPerDemographic = "Lists users on per demographic basis.";
        public const string CommandWelbetoTempBansList = "Lists currently active temporary bans.";
        public const string CommandWelbetoChangeDeedOwner = "Changes the owner of the deed, that issuing player stands on.";
        public const string CommandWelbetoChatLogEnable = "Enables or disables Chat Logging.";
        public const string CommandWelbetoHomeRequireCalories = "Enable or disable calories cost for <color=yellow>welbeto-GoHome</color> command.";
        public const string CommandWelbetoHomeRequireCost = "Enable or disable global currency cost for <color=yellow>welbeto-GoHome</color> command.";
        public const string CommandWelbetoHomeCostAmount = "Set global currency amount users pay for teleporting home.";
        public const string CommandWelbetoHomeCaloriesAmount = "Set calories amount users pay to teleport home.";
        public const string CommandWelbetoUnclaimVehicle = "Unclaims vehicle the issuer is standing around.";
        public const string CommandWelbetoClaimVehicle = "Claims vehicle of the current owner for the new owner.";
        public const string CommandWelbetoUnclaimPlayerVehicles = "Unclaims all vehicles beloning to specified player.";
        public const string CommandWelbetoVehiclesListPlayer = "Lists vehicles belonging to specified player. ";
        public const string CommandWelbetoVehiclesList = "Lists vehicles belonging to player issuing the command.";
        public const string CommandWelbetoVehiclesListUnowned = "Lists unowned vehicles with locations.";
        public const string CommandWelbetoListInactive = "Lists players inactive for specifed number of days.";
        public const string CommandWelbetoVehiclesTransferAll = "Transfers All Vehicles from player A to player B.";
        public const string CommandWelbetoChatTagConfigure = "Decide to show tag in chat, in tooltip, pick its color.";
        public const string CommandWelbetoChatTagCheck = "Checks the configuration of the specified tag.";
        public const string CommandWelbetoMintingRightsRequire = "If set to true, in order to mint currency, minting rights are required.";
        public const string CommandWelbetoMintingRightsGrant = "Grant minting rights.";
        public const string CommandWelbetoMintingRightsRevoke = "Revoke minting rights.";
        public const string CommandWelbetoMintingRightsList = "List players who have been granted minting rights.";
        /// <summary>
        /// The text names the three special tags, Admin, Moderator and Server Owner, as the choices
        /// for a custom name.
        /// </summary>
        public const string CommandWelbetoChatTagSetCustomName = "Sets custom name for one of the special tags: Admin, Moderator or Server Owner.";
        public const string CommandWelbetoChatTagCustomNameClear = "Clears custom name from one of the special tags.";
        public const string CommandWelbetoMarry = "Proposes to marry a specified player.";
        public const string CommandWelbetoDivorce = "Divorces specified player.";
        public const string CommandWelbetoMarriagesAllow = "Enable or Disable Marriages Module.";
        public const string CommandWelbetoMarriagesList = "Lists existing marriages.";
        /// <summary>
        /// The text says balances go into the Treasury; the entry is at Admin level under Finances.
        /// </summary>
        public const string CommandWelbetoDrainUserBankAccounts = "Drains all bank acounts belonging to specified player into the Treasury.";

        /// <summary>
        /// Binds each name constant above to its description, a default PermissionGroup and a Tag,
        /// with one Command per name and no duplicate names. The field is public, static and not
        /// readonly, so any caller can replace the list or change its Command objects, and every
        /// later reader sees those changes. Entry order follows neither the constant order nor Tag;
        /// for example ResetTalents comes before ResetJob. Four entries start at Disabled:
        /// ZeroOutCredits, GoSpawn, ShowLog and SetServerChangelog.
        /// </summary>
        public static List<Command> descriptionsForCommands = new List<Command>()
        {
            #region Permission Command Descriptions
            // Permissions
            new Command{CommandName = CommandWelbetoAddModeratorName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAddModerator, TypeTag = Tag.PlayerGroups },
            new Command{CommandName = CommandWelbetoRemoveModeratorName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRemoveModerator, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoBanName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoBan, TypeTag = Tag.Player},
            new Command{CommandName = CommandWelbetoKickName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoKick, TypeTag = Tag.Player },
            new Command{CommandName = CommandWelbetoListModeratorsName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoListModerators, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoListAllUsersName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoListAllUsers, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoHelpName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoHelp, TypeTag = Tag.General},
            new Command{CommandName = CommandWelbetoResetPlayerName, PermissionLevel = PermissionGroup.Admin, Description= CommandWelbetoResetPlayer, TypeTag = Tag.Skills},
            new Command{CommandName = CommandWelbetoReloadName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoReload, TypeTag = Tag.Settings},
            new Command{CommandName = CommandWelbetoAllowedName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoAllowed, TypeTag = Tag.General },
            new Command{CommandName = CommandWelbetoGiveSkillPointsName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoGiveSkillPoints, TypeTag = Tag.Skills },
            new Command{CommandName = CommandWelbetoGiveSpecPointName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoGiveSpecPoint, TypeTag = Tag.Skills },
            new Command{CommandName = CommandWelbetoClaimPlotName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoClaimPlot, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoIssueWarningName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoIssueWarning, TypeTag = Tag.Player },
            new Command{CommandName = CommandWelbetoUnclaimName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUnclaim, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoWorkName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoWork, TypeTag = Tag.Player},
            new Command{CommandName = CommandWelbetoTeleportName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoTeleport, TypeTag = Tag.Player },
            new Command{CommandName = CommandWelbetoTeleportToSomeoneName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoTeleportToSomeone, TypeTag = Tag.Player },
            new Command{CommandName = CommandWelbetoTeleportAtoBName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoTeleportAtoB, TypeTag = Tag.Player },
            new Command{CommandName =CommandWelbetoTeleportTargetToLocName, PermissionLevel =PermissionGroup.Moderator, Description=CommandWelbetoTeleportTargetToLoc, TypeTag = Tag.Player },
            new Command{CommandName =CommandWelbetoFlyName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoFly, TypeTag = Tag.Player },
            new Command{CommandName = CommandWelbetoSetSpawnName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetSpawn, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoDeleteContractName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoDeleteContract, TypeTag= Tag.Finances},
            new Command{CommandName = CommandWelbetoSetPermissionName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetPermission, TypeTag = Tag.Settings},
            new Command{CommandName = CommandWelbetoAnnouncePopUpOkName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoAnnouncePopUpOk, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoAnnouncePopUpName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoAnnouncePopUp, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoAnnounceName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoAnnounce, TypeTag = Tag.Chat },
            new Command{CommandName = CommandWelbetoEnableMotdName, PermissionLevel= PermissionGroup.Moderator, Description = CommandWelbetoEnableMotd, TypeTag = Tag.Motd},
            new Command{CommandName = CommandWelbetoDisableMotdName, PermissionLevel= PermissionGroup.Moderator, Description = CommandWelbetoDisableMotd, TypeTag = Tag.Motd},
            new Command{CommandName = CommandWelbetoMotdShowAsPopUpName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoMotdShowAsPopUp, TypeTag = Tag.Motd},
            new Command{CommandName = CommandWelbetoMotdShowInChatName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoMotdShowInChat, TypeTag = Tag.Motd},
            new Command{CommandName = CommandWelbetoMotdSetMessageName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoMotdSetMessage, TypeTag = Tag.Motd},
            new Command{CommandName = CommandWelbetoMotdShowCurrentName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoMotdShowCurrent, TypeTag = Tag.Motd },
            new Command{CommandName = CommandWelbetoMotdSetTitleName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoMotdSetTitle, TypeTag = Tag.Motd },
            new Command{CommandName = CommandWelbetoRulesName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoRules, TypeTag = Tag.Rules},
            new Command{CommandName = CommandWelbetoSetRulesName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoSetRules, TypeTag = Tag.Rules},
            new Command{CommandName = CommandWelbetoAccountsWithCurrencyName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoAccountsWithCurrency, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoUserBankAccountsName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoUserBankAccounts, TypeTag = Tag.Finances },
            new Command{CommandName = CommandWelbetoUserDeductAccountName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUserDeductAccount, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoDestroyCurrencyName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoDestroyCurrency, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoDestroyPersonalCreditName, PermissionLevel = PermissionGroup.Disabled, Description = CommandWelbetoDestroyPersonalCredit, TypeTag= Tag.Finances},
            new Command{CommandName = CommandWelbetoSendPopUpPlayerName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoSendPopUpPlayer, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoAddAccountManagerName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAddAccountManager, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoRemoveAccountManagerName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRemoveAccountManager, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoAddAccountUserName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAddAccountUser, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoRemoveAccountUserName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRemoveAccountUser, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoCreateAccountName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoCreateAccount, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoDeleteAccountName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoDeleteAccount, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoSetAccountOwnerName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetAccountOwner, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoBanCurrencyLawName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoBanCurrencyLaw, TypeTag = Tag.Legal },
            new Command{CommandName = CommandWelbetoSetJobLevelName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetJobLevel, TypeTag = Tag.Skills},
            new Command{CommandName = CommandWelbetoResetTalentsName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoResetTalents, TypeTag = Tag.Skills},
            new Command{CommandName = CommandWelbetoResetJobLevelName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoResetJobLevel, TypeTag = Tag.Skills },
            new Command{CommandName = CommandWelbetoAddToDeedName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAddToDeed, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoRemoveFromDeedName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRemoveFromDeed, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoRepairAllRoomsName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRepairAllRooms, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoUnclaimAbandonedName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoUnclaimAbandoned, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoSetTimerMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoSetTimerMsg, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoDeleteTimerMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoDeleteTimerMsg, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoEnableTimerMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoEnableTimerMsg, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoDisableTimerMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoDisableTimerMsg, TypeTag = Tag.TimerMessages},
            new Command{CommandName = CommandWelbetoChangeDefTimerMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoChangeDefTimerMsg, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoCheckTimersName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoCheckTimers, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoReloadTimersName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoReloadTimers, TypeTag = Tag.TimerMessages },
            new Command{CommandName = CommandWelbetoChangeRunTimerMsgName, PermissionLevel = PermissionGroup.Moderator,Description = CommandWelbetoChangeRunTimerMsg, TypeTag = Tag.TimerMessages},
            new Command{CommandName = CommandWelbetoSetTimeName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetTime, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoHomeTimerEnableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeTimerEnable, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeTimerDisableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeTimerDisable, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoSetTimerHomeName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoSetTimerHome, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeTimerResetName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeTimerReset, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeTimerResetAllName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeTimerResetAll, TypeTag = Tag.Home },
            new Command{CommandName = CommandWelbetoSetHomeName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoSetHome, TypeTag = Tag.Home },
            new Command{CommandName = CommandWelbetoTeleportHomeName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoTeleportHome, TypeTag = Tag.Home },
            new Command{CommandName = CommandWelbetoIpLoggingEnableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoIpLoggingEnable, TypeTag = Tag.Connections},
            new Command{CommandName = CommandWelbetoIpLoggingDisableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoIpLoggingDisable, TypeTag = Tag.Connections},
            new Command{CommandName = CommandWelbetoIpLoggingCSVEnableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoIpLoggingCSVEnable, TypeTag = Tag.Connections},
            new Command{CommandName = CommandWelbetoIpLoggingCSVDisableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoIpLoggingCSVDisable, TypeTag = Tag.Connections },
            new Command{CommandName = CommandWelbetoCheckIpName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoCheckIp, TypeTag = Tag.Connections },
            new Command{CommandName = CommandWelbetoCheckSameIPName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoCheckSameIP, TypeTag = Tag.Connections},
            new Command{CommandName = CommandWelbetoTeleportSpawnName, PermissionLevel = PermissionGroup.Disabled, Description = CommandWelbetoTeleportSpawn, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoEnableScheduledMsgName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoEnableScheduledMsg, TypeTag = Tag.ScheduledMessages},
            new Command{CommandName = CommandWelbetoDisableScheduledMsgName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoDisableScheduledMsg, TypeTag = Tag.ScheduledMessages},
            new Command{CommandName = CommandWelbetoListScheduledMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoListScheduledMsg, TypeTag = Tag.ScheduledMessages},
            new Command{CommandName = CommandWelbetoSetScheduledMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoSetScheduledMsg, TypeTag = Tag.ScheduledMessages },
            new Command{CommandName = CommandWelbetoChangeTimeScheduledMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoChangeTimeScheduledMsg, TypeTag = Tag.ScheduledMessages },
            new Command{CommandName = CommandWelbetoDeleteScheduledMsgName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoDeleteScheduledMsg, TypeTag = Tag.ScheduledMessages},
            new Command{CommandName = CommandWelbetoServerLogName, PermissionLevel = PermissionGroup.Disabled, Description = CommandWelbetoServerLog, TypeTag = Tag.Settings },
            new Command{CommandName = CommandWelbetoSetServerLogName, PermissionLevel = PermissionGroup.Disabled, Description = CommandWelbetoSetServerLog, TypeTag = Tag.Settings },
            new Command{CommandName = CommandWelbetoRulesAcceptName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoRulesAccept , TypeTag = Tag.Rules},
            new Command{CommandName = CommandWelbetoRulesPlayersName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoRulesPlayers, TypeTag = Tag.Rules },
            new Command{CommandName = CommandWelbetoRulesEnforceName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRulesEnforce , TypeTag = Tag.Rules},
            new Command{CommandName = CommandWelbetoRulesForcePassName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRulesForcePass, TypeTag = Tag.Rules },
            new Command{CommandName = CommandWelbetoRulesSetPassName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRulesSetPass, TypeTag = Tag.Rules},
            new Command{CommandName = CommandWelbetoRulesPreventClaimName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRulesPreventClaim, TypeTag = Tag.Rules },
            new Command{CommandName = CommandWelbetoUnclaimPlayerName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUnclaimPlayer, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoRulesShowPassName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoRulesShowPass, TypeTag = Tag.Rules },
            new Command{CommandName = CommandWelbetoTransferAllClaimsName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoTransferAllClaims, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoChatMuteName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoChatMute, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoPreventTreeChopName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoPreventTreeChop, TypeTag = Tag.TemporaryActionBans},
            new Command{CommandName = CommandWelbetoBanTempName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoBanTemp, TypeTag = Tag.TemporaryActionBans },
            new Command{CommandName = CommandWelbetoClearRubbleName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoClearRubble, TypeTag = Tag.ServerMaintenance},
            new Command{CommandName = CommandWelbetoClearTreeDebrisName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoClearTreeDebris, TypeTag = Tag.ServerMaintenance },
            new Command{CommandName = CommandWelbetoDebrisReportName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoDebrisReport, TypeTag = Tag.ServerMaintenance },
            new Command{CommandName = CommandWelbetoPreventMineName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoPreventMine, TypeTag = Tag.TemporaryActionBans},
            new Command{CommandName = CommandWelbetoUnbanTempName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUnbanTemp, TypeTag = Tag.TemporaryActionBans },
            new Command{CommandName = CommandWelbetoUnmuteName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoUnmute, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoAllowChoppingName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAllowChopping, TypeTag = Tag.TemporaryActionBans},
            new Command{CommandName = CommandWelbetoAllowMiningName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAllowMining, TypeTag = Tag.TemporaryActionBans },
            new Command{CommandName = CommandWelbetoAllowClaimingName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoAllowClaiming, TypeTag = Tag.TemporaryActionBans },
            new Command{CommandName = CommandWelbetoPreventClaimingName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoPreventClaiming, TypeTag = Tag.TemporaryActionBans},
            new Command{CommandName = CommandWelbetoPerDemographicName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoPerDemographic, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoTempBansListName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoTempBansList, TypeTag = Tag.TemporaryActionBans },
            new Command{CommandName = CommandWelbetoChangeDeedOwnerName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChangeDeedOwner, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoChatLogEnableName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChatLogEnable, TypeTag = Tag.Chat},
            new Command{CommandName = CommandWelbetoHomeRequireCaloriesName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeRequireCalories, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeRequireCostName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeRequireCost, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeCostAmountName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeCostAmount, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoHomeCaloriesAmountName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoHomeCaloriesAmount, TypeTag = Tag.Home},
            new Command{CommandName = CommandWelbetoUnclaimVehicleName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUnclaimVehicle, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoClaimVehicleName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoClaimVehicle, TypeTag = Tag.Property },
            new Command{CommandName = CommandWelbetoUnclaimPlayerVehiclesName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoUnclaimPlayerVehicles, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoVehiclesListPlayerName, PermissionLevel = PermissionGroup.Moderator, Description = CommandWelbetoVehiclesListPlayer, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoVehiclesListName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoVehiclesList, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoVehiclesListUnownedName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoVehiclesListUnowned, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoListInactiveName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoListInactive, TypeTag = Tag.PlayerGroups },
            new Command{CommandName = CommandWelbetoVehiclesTransferAllName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoVehiclesTransferAll, TypeTag = Tag.Property},
            new Command{CommandName = CommandWelbetoChatTagConfigureName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChatTagConfigure, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoChatTagCheckName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChatTagCheck, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoMintingRightsRequireName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoMintingRightsRequire, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoMintingRightsGrantName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoMintingRightsGrant, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoMintingRightsRevokeName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoMintingRightsRevoke, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoMintingRightsListName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoMintingRightsList, TypeTag = Tag.Finances},
            new Command{CommandName = CommandWelbetoChatTagSetCustomNameName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChatTagSetCustomName, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoChatTagCustomNameClearName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoChatTagCustomNameClear, TypeTag = Tag.PlayerGroups},
            new Command{CommandName = CommandWelbetoMarryName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoMarry, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoDivorceName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoDivorce, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoMarriagesAllowName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoMarriagesAllow, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoMarriagesListName, PermissionLevel = PermissionGroup.User, Description = CommandWelbetoMarriagesList, TypeTag = Tag.Gameplay},
            new Command{CommandName = CommandWelbetoDrainUserBankAccountsName, PermissionLevel = PermissionGroup.Admin, Description = CommandWelbetoDrainUserBankAccounts, TypeTag = Tag.Finances}
            #endregion
        };

        /// <summary>
        /// Groups commands into the categories stored in each list entry's TypeTag. Members take
        /// implicit values from 0 in declaration order, so General is 0 and equals default(Tag).
        /// Inserting a member shifts every later value, which changes the meaning of any Tag stored
        /// or compared as a number. Because the enum is nested, outside code names it
        /// CommandDescriptions.Tag.
        /// </summary>
        public enum Tag
        {
            /// <summary>
            /// Carried by the 'welbeto-Help' and 'welbeto-AllowedComms' entries, both at User
            /// level.
            /// </summary>
            General,
            /// <summary>
            /// Carried by 'welbeto-SetSpawn' and 'welbeto-SetTime' at Admin level and by the four
            /// marriage commands, of which only 'welbeto-MarriagesAllow' needs Admin.
            /// </summary>
            Gameplay,
            /// <summary>
            /// Carried by the three announce commands, 'welbeto-SendPopUp', 'welbeto-Mute' and
            /// 'welbeto-UnMute' at Moderator level, and by 'welbeto-LogChat' at Admin.
            /// </summary>
            Chat,
            /// <summary>
            /// Carried by contract deletion, the account and currency listings, deduction, both
            /// zero-out commands, the account manager, user, create, delete and owner commands, the
            /// minting rights commands and 'welbeto-DrainUserBankAccounts'.
            /// </summary>
            Finances,
            /// <summary>
            /// Carried only by 'welbeto-LawBanCurrency', even though that command deals with
            /// currency like the Finances entries.
            /// </summary>
            Legal,
            /// <summary>
            /// Carried by ban, kick, warn, work and the four teleport commands at Moderator level,
            /// and by 'welbeto-Fly' at Admin. The timed ban sits under TemporaryActionBans instead.
            /// </summary>
            Player,
            /// <summary>
            /// Carried by moderator add and remove, the player listings, 'welbeto-PerDemographic',
            /// 'welbeto-ListInactive' and the four chat tag commands. 'welbeto-ListMods' and
            /// 'welbeto-ListAll' are the User-level ones.
            /// </summary>
            PlayerGroups,
            /// <summary>
            /// Carried by the plot, deed, room, claim transfer and vehicle commands.
            /// 'welbeto-VehiclesList' is the only User-level one, 'welbeto-UnclaimAbandoned' and
            /// 'welbeto-VehiclesListPlayer' are at Moderator level, and the rest need Admin.
            /// </summary>
            Property,
            /// <summary>
            /// Carried by 'welbeto-Rules', 'welbeto-SetRules' and every other 'welbeto-Rules' name.
            /// 'welbeto-UnclaimPlayer' is declared among them but is tagged Property.
            /// </summary>
            Rules,
            /// <summary>
            /// Carried by the rubble and tree debris clearing commands at Admin level and by
            /// 'welbeto-DebrisReport' at Moderator.
            /// </summary>
            ServerMaintenance,
            /// <summary>
            /// Carried by 'welbeto-Reload' and 'welbeto-SetPermission' at Admin level and by the
            /// two changelog commands, which start at Disabled.
            /// </summary>
            Settings,
            /// <summary>
            /// Carried by 'welbeto-ResetPlayer', the two point grants, 'welbeto-SetJobLevel',
            /// 'welbeto-ResetTalents' and 'welbeto-ResetJob', all at Admin level.
            /// </summary>
            Skills,
            /// <summary>
            /// Carried by the chopping, mining, claiming and server ban restrictions and their
            /// lifting commands at Admin level, and by 'welbeto-ListTempBans' at Moderator. Chat
            /// muting sits under Chat instead.
            /// </summary>
            TemporaryActionBans,
            /// <summary>
            /// Carried by the eight timer message commands. 'welbeto-ConfigTimersReload' needs
            /// Admin; the rest are at Moderator level.
            /// </summary>
            TimerMessages,
            /// <summary>
            /// Carried by the six 'welbeto-Scheduled' commands. Enable and disable need Admin,
            /// while list, set, time and delete are at Moderator level.
            /// </summary>
            ScheduledMessages,
            /// <summary>
            /// Carried by the seven MOTD commands; only 'welbeto-MotdShow' is open to User level.
            /// </summary>
            Motd,
            /// <summary>
            /// Carried by the home timer, cost and calorie commands at Admin level,
            /// 'welbeto-SetHome' and 'welbeto-GoHome' at User level, and 'welbeto-GoSpawn', which
            /// starts at Disabled.
            /// </summary>
            Home,
            /// <summary>
            /// Carried by the IP log and CSV switches at Admin level and by 'welbeto-IP' and
            /// 'welbeto-sameIP' at Moderator. The trailing comma after this member is allowed in C#
            /// and adds no member.
            /// </summary>
            Connections,
        }

        /// <summary>
        /// Unlike everything else in the class, this is neither static nor const. It exists only on
        /// a CommandDescriptions instance, and each instance starts with its own copy set to
        /// General, which is also default(Tag).
        /// </summary>
        public Tag defaultTag = Tag.General;

        /// <summary>
        /// Copies Description and TypeTag from source entries onto target entries with the same
        /// CommandName. PermissionLevel, CommandName and any other member of the target stay as
        /// they were, and no entry is added or removed. Example: the target holds {'welbeto-Ban',
        /// Admin, 'x', General} and the source is descriptionsForCommands; afterwards that target
        /// entry reads Admin, 'Bans specifed Player.', Tag.Player. Target entries with no source
        /// match keep their old text and tag; source entries with no target match are skipped.
        /// </summary>
        public static void SetCommandDescriptionTag(List<Command> listToCopyDescriptionsTo, List<Command> listToCopyDescriptionsFrom)
        {
            // Walks the source in order. A null source throws at once, and a null target throws on
            // the first lookup if the source has any items. A null element throws when its
            // CommandName is read. A throw partway through leaves earlier matches already changed.
            // If the source repeats a name, the last occurrence wins, since each overwrites the
            // same target entry.
            foreach (var item in listToCopyDescriptionsFrom)
            {
                // Finds the first target entry whose CommandName equals the source name with ==.
                // For strings this comparison is ordinal and case-sensitive, so 'welbeto-unmute'
                // does not match 'welbeto-UnMute'. Only that first match is ever updated; later
                // target entries with the same name keep their values.
                if (listToCopyDescriptionsTo.FirstOrDefault(d => d.CommandName == item.CommandName) != null)
                {
                    // Repeats the same search and lands on the same entry as the check above,
                    // since CommandName, the search key, is never assigned here. Each matched item
                    // therefore scans the target three times, and an unmatched item scans it once
                    // in full.
                    listToCopyDescriptionsTo.FirstOrDefault(d => d.CommandName == item.CommandName).Description = item.Description;
                    // Copying the category too means the target's grouping by Tag follows the
                    // source afterwards. PermissionLevel is not among the copied members, so any
                    // level the target already holds survives the call.
                    listToCopyDescriptionsTo.FirstOrDefault(d => d.CommandName == item.CommandName).TypeTag = item.TypeTag;
                }
            }
        }
    }
}
