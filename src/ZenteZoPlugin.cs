using Asphalt;
using Asphalt.Api;
using Asphalt.Service;
using Asphalt.Storeable;
using ZenteZo.Depository;
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Controller;
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using ZenteZo.WelbetoHarmony;
using ZenteZo.EventListeners.Events;
using Asphalt.Api.Event;
using Eco.Gameplay.LegislationSystem;
using System.Reflection;
using Eco.Core.Systems;
using Eco.Gameplay.Economy;

namespace ZenteZo
{
	/// <summary>
	/// Plugin entry point. The static fields below hold the loaded configuration and runtime state
	/// that every module reads.
	/// </summary>
	[AsphaltPlugin("ZenteZo")]
	public class ZenteZoPlugin : IModKitPlugin, IServerPlugin, IInitializablePlugin
	{

		#region General
		public static User serverOwner = null;

		/// <summary>
		/// The Inject attribute fills these storages from the given location. When a file is
		/// missing, it is built from the named Default* method.
		/// </summary>
		[Inject]
		[Storeable.StorageLocation("Config/Settings")]
		[Storeable.DefaultValues("DefaultSettings")]
		public static IStorage PluginSettings { get; set; }

		[Inject]
		[Storeable.StorageLocation("Config/CommandPermissions")]
		[Storeable.DefaultValues("DefaultPermissions")]
		public static IStorage CommandPermissions { get; set; }

		public static bool fadeModName = false;

		public static List<Moderator> moderatorsList = new List<Moderator>();

		/// <summary>
		/// Ordered list of commands with permisions
		///  <para>Includes as primary key `Field` named `<see cref="Command"/>` that stores <c>string</c> of name of command and should not be changed</para>
		///  <para>Use <see cref="Command"/>/> to fetch value</para>
		/// </summary>
		public static List<Command> commandsWithLevelsList = new List<Command>();

		/// <summary>
		/// List of strings stored to config file ordered in descending order by default.
		///  <para>Includes as primary key `Field` named `<c>Title</c>` used for quick reference when editing config files.</para>
		///  <para>Modifiable by lists managing classes.</para>
		///  <para>Modifiable by Timer Messages class.</para>
		///  <para>Used by Timer Message Class.</para>
		/// </summary>
		public static List<TimerMessage> timerMessagesList = new List<TimerMessage>();

		/// <summary>
		/// List of strings stored to config file ordered in descending order by default.
		///  <para>Includes as primary key `Field` named `<c>Title</c>` used for quick reference when editing config files.</para>
		///  <para>Modifiable by lists managing classes. Recommended to be not modified by Scheduled Message Class.</para>
		///  <para>Used by Scheduled Messages Class.</para>
		/// </summary>
		public static List<ScheduledMessage> scheduledMessagesList = new List<ScheduledMessage>();

		/// <summary>
		/// List of user home timers.
		/// </summary>
		public static List<TimerHome> timerHomeList = new List<TimerHome>();

		/// <summary>
		/// Raw identifiers that IsModerator checks against user Steam and Slg ids.
		/// </summary>
		public static List<string> moderatorsListString = new List<string>();

		[Inject]
		[Storeable.StorageLocation("Config/TimerMessages")]
		[Storeable.DefaultValues("DefaultMessages")]
		public static IStorage TimerMessages { get; set; }

		[Inject]
		[Storeable.StorageLocation("Config/ScheduledMessages")]
		[Storeable.DefaultValues("DefaultScheduledMessages")]
		public static IStorage ScheduledMessages { get; set; }

		[Inject]
		[Storeable.StorageLocation("Storage/UserHomes")]
		public static IUserStorageCollection UserHomes { get; set; }
		#endregion

		#region //— Motd and Rules Module
		public static MotdStorage motdSettings = null;

		public static string motdMessage = null;

		public static RulesStorage rulesSettings = null;
		#endregion

		#region //— Marriages and Rules Module
		public static MarriagesStorage marriagesSettings = null;

		public static string rulesContent = null;
		#endregion

		#region //— Log Chat Module
		public static bool logChat = false;
		#endregion



		// Server Changelog Module
		public static ServerChangelogStorage serverChangelogSettings = null;

		public static string serverChangelogContent = null;

		// Rules Accept / Reject
		public static RulesAcceptsStorage acceptedRules = null;
		/// <summary>
		/// Backs acceptedRules. Stores the users who accepted the rules as a list of ints.
		/// </summary>
		[Inject]
		[Storeable.StorageLocation("Storage/RulesAccepts")]
		[Storeable.DefaultValues("DefaultRulesAccepts")]
		public static IStorage RulesAccepts { get; set; }

		// Minting Rights
		public static MintingRightsStorage mintingRightsSettings = null;
		[Inject]
		[Storeable.StorageLocation("Storage/MintingRights")]
		[Storeable.DefaultValues("DefaultMintingRights")]
		public static IStorage MintingRights { get; set; }

		//TempBans
		public static TempBansStorage tempBans = null;
		[Inject]
		[Storeable.StorageLocation("Storage/TempBans")]
		[Storeable.DefaultValues("DefaultTempBans")]
		public static IStorage TempBans { get; set; }

		//Chat Tags
		public static ChatTagsStorage chatTagsSettings = null;
		[Inject]
		[Storeable.StorageLocation("Config/ChatTags")]
		[Storeable.DefaultValues("DefaultChatTags")]
		public static IStorage ChatTags { get; set; }

		// Timers
		public static bool timerMsgsEnabled = false;
		public static bool scheduledMsgsEnabled = false;
		public static bool timerHomesEnabled = false;

		public static UserHomesStorage userHomesSettings = null;

		public static GeneralSettingsStorage generalSettings = null;

		//ipLogger

		public static bool ipLoggingEnabled = false;

		//Minting Rights Module

		public static bool mintingRightsRequired = false;


		//Ip logging module

		public static bool accessToIpLogDirectory = true;
		public static bool createCSVFile = false;

		//Marriages
		[Inject]
		[Storeable.StorageLocation("Storage/Marriages")]
		[Storeable.DefaultValues("DefaultMarriages")]
		public static IStorage Marriages { get; set; }

		public static bool marriagesEnabled = false;

		//Title levels owned
		public static List<Eco.Gameplay.LegislationSystem.Titles.Title> titlesList = null;

		// Command cooldown timer
		public static List<TimerCommandCooldown> commandCooldownsList = new List<TimerCommandCooldown>();

		// locker objects used for invocation of cocurrent single-execution classes
		public static readonly object threadConsoleWriterLocker = new object();
		public static readonly object chatLogFileWriterLocker = new object();
		public static readonly object tempBansLocker = new object();
		public static readonly object inactivePlayersDumpLocker = new object();
		public static readonly object rulesAcceptsLocker = new object();

		/// <summary>
		/// Stored JSON default string in local file
		/// </summary>
		/// <returns><see cref="Storeable"/> as <see cref="IStorage"/>.</returns>
		#region Config/Settings
		public static KeyDefaultValue[] DefaultSettings()
		{
			// Moderators

			List<Moderator> moderatorsListExample = new List<Moderator>()
				{
					new Moderator(){Identifier = "12345678912345678" },					
					new Moderator(){Identifier = "45678912345567819" },					
					new Moderator(){Identifier = "98765432198765432" },					
					new Moderator(){Identifier = "78901234567890123" }					
				};

			// Each key here becomes a top-level section of the Settings config file. Renaming a
			// key orphans any existing value stored under the old name.
			return new KeyDefaultValue[]
					{
						 new KeyDefaultValue
						 (
							 // Moderators
							 "ModeratorsModule", new ModeratorsStorage
																	(
																		moderatorsListExample
																	)
						 ),
						 new KeyDefaultValue
						 (
							 // General
							 "GeneralSettings", new GeneralSettingsStorage()
															{
																ServerOwnerSteamID = "0",
																FadeModName = false,
																LogChat = false
															}
						 ),
						new KeyDefaultValue
						(
							// Motd Module
							"MotdModule",	 new MotdStorage
															(
																false,
																true,
																false,
																"Message of the Day",
																"Motd.txt"
															)
						),

						new KeyDefaultValue
						(
							// Rules Module
							"RulesModule", new RulesStorage
															(
																"Rules.txt",
																false,
																false,
																false,
																"supersecret",
																true
															)
						),

						new KeyDefaultValue
						(
							// Changelog Module
							"ServerChangelogModule",	new ServerChangelogStorage
															(
																"ServerChangelog.txt"
															)
						),

						new KeyDefaultValue
						(
							// HomeTeleport Module
							"HomeTeleportModule", new UserHomesStorage
															(
																true, 
																60f,
																false, 
																200f, 
																false, 
																50f
															)
						 ),

						 new KeyDefaultValue
						 (
							// ip Log Module
							"IpLoggerModule", new IpLoggerStorage()
							{
								ModuleEnabled = false,
								MakeCSVFile = false
							}
						 )
				   };
		}
		#endregion

		#region Config/CommandPermissions

		/// <summary>
		/// Stored JSON default string in local file.
		/// <para>Take a note that <ie>PermissionsStorage</ie> requires <ie>List</ie> passed to class constructor as parameter.</para>
		/// </summary>
		/// <returns><see cref="Storeable"/> as <see cref="IStorage"/>.</returns>
		public static KeyDefaultValue[] DefaultPermissions()
		{
			// The commands are sorted by name, so the generated permissions file lists them
			// alphabetically.
			List<Command> ordered = CommandDescriptions.descriptionsForCommands.OrderBy(a => a.CommandName).ToList();

			return new KeyDefaultValue[]
			{
				// information on available commands
				new KeyDefaultValue
				(
					"A.Information", "Possible values for PermissionLevel: Admin, Moderator, User, Disabled"
				),
						new KeyDefaultValue
						(
							 // Commands Module
							 "CommandsModule", new PermissionsStorage
													(
															ordered
													)
						 )
			};
		}
		#endregion

		#region Config/ChatTags

		/// <summary>
		/// Stored JSON default string in local file.
		/// </summary>
		/// <returns><see cref="Storeable"/> as <see cref="IStorage"/>.</returns>
		public static KeyDefaultValue[] DefaultChatTags()
		{
			return new KeyDefaultValue[]
				{
					 new KeyDefaultValue
					 (
						 // Chat Tags
						 "ChatTagsModule", new ChatTagsStorage()
						 {
							 SpecialTags = new List<ChatTagSpecial>(),
							 ChatTags = new List<ChatTag>()
						 }
					 )
				};
		}
		#endregion

		#region Config/TimerMessages
		/// <summary>
		/// Stored JSON default string in local file.
		/// <para>Take a note that <ie>TimerMessageStorage</ie> requires <ie>List</ie> passed to class constructor as parameter.</para>
		/// <para>Has property named <ie>TimerMessagesEnabled</ie> that is stored in config and loaded onto <see cref="ZenteZoPlugin.timerMsgsEnabled"/>.</para>
		/// </summary>
		/// <returns><see cref="Storeable"/> as <see cref="IStorage"/>.</returns>
		public static KeyDefaultValue[] DefaultMessages()
		{
			List<TimerMessage> exampleMessagesList = new List<TimerMessage>()
				{
					new TimerMessage()
					{
						// These Title values exist only so the entries are easy to find when
						// editing the config. The interval is in minutes, so 180 means the message
						// repeats every three hours.
						Title = "Read Rules Reminder",
						ShowAsPopup = false,
						TimerMinutes = 30,
						Message = "Remember to read our rules! Command: /welbeto-rules"
					},
					new TimerMessage()
					{
						Title = "Restart Hours Announcer",
						ShowAsPopup = false,
						TimerMinutes = 180,
						Message = "This server restarts at 1:00 AM daily."
					},
					new TimerMessage()
					{
						Title = "Stay Hydrated Reminder",
						ShowAsPopup = false,
						TimerMinutes = 240,
						Message = "Make sure you always have a glass of water nearby!"
					},
					new TimerMessage()
					{
						Title = "Cats Are Nice Reminder",
						ShowAsPopup = false,
						TimerMinutes = 75,
						Message =
						$"Little thought for today:<br>" +
						$"<b>I meant</b>,<i> <size=20>said Ipslore bitterly</size></i>,<br>" +
						"<b>What is there in this world that truly makes living worthwhile?</b><br>" +
						"<i><size=20>Death thought about it.</size></i> <br>" +
						"<b>CATS, </b><i><size=20>he said eventually</size></i>. <br>" +
						"<b>CATS ARE NICE.</b>"
					}
				};

			return new KeyDefaultValue[]
				{
					 new KeyDefaultValue
					 (
						 // Timer Messages
						 "TimerMessagesModule", new TimerMessageStorage
														(
															false,
															exampleMessagesList
														)
					 )
				};
		}
		#endregion

		#region Config/ScheduledMessages
		/// <summary>
		/// Stored JSON default string in local file.
		/// <para>Take a note that <ie>ScheduledMessagesStorage</ie> requires <ie>List</ie> passed to class constructor as parameter.</para>
		/// <para>Has property named <ie>ModuleEnabled</ie> that is stored in config and loaded onto <see cref="ZenteZoPlugin.scheduledMsgsEnabled"/>.</para>
		/// </summary>
		/// <returns><see cref="Storeable"/> as <see cref="IStorage"/>.</returns>
		public static KeyDefaultValue[] DefaultScheduledMessages()
		{
			return new KeyDefaultValue[]
				{
					 new KeyDefaultValue
					 (
						 // Scheduled Messages
						 "ScheduledMessagesModule", new ScheduledMessagesStorage()
						 {
							 ModuleEnabled = false,
							 ScheduledMessages = new List<ScheduledMessage>()
									 {
									new ScheduledMessage()
									{
										// Hour 5 and Minutes 30 fire at 05:30, which is thirty
										// minutes before the 06:00 restart the message announces.
										Title = "Restart Announcement 30 min to reboot",
										ShowAsPopUp = true,
										Hour = 5,
										Minutes = 30,
										Message = $"Server will restart in 30 minutes, at 06:00 servertime!"
									}
									,
									new ScheduledMessage()
									{
										Title = "Restart Announcement 5 min to reboot",
										ShowAsPopUp = true,
										Hour = 5,
										Minutes = 55,
										Message = "Server will restart in 5 minutes, at 06:00! Please get to safety and log out!"
									}
									,
									new ScheduledMessage()
									{
										Title = "Daily officers meeting",
										ShowAsPopUp = true,
										Hour = 17,
										Minutes = 00,
										Message = "There is officers server meeting happening in one hour at 18:00 server time!"
									}
								}
						 }
					 )
				};
		}
		#endregion

		#region Config/RulesAccept
		/// <summary>
		/// Each default storage starts empty and is only filled in at runtime.
		/// </summary>
		public static KeyDefaultValue[] DefaultRulesAccepts()
		{
			return new KeyDefaultValue[]
			{
				new KeyDefaultValue
				(
					"RulesAcceptsModule", new RulesAcceptsStorage(new List<int>())
				)
			};
		}
		#endregion

		#region Config/TempBans
		public static KeyDefaultValue[] DefaultTempBans()
		{
			return new KeyDefaultValue[]
			{
				new KeyDefaultValue
				(
					"TempBansModule", new TempBansStorage(new List<TempBan>())
				)
			};
		}
		#endregion

		#region Config/MintingRights
		public static KeyDefaultValue[] DefaultMintingRights()
		{
			return new KeyDefaultValue[]
			{
				new KeyDefaultValue
				(
					"MintingRightsModule", new MintingRightsStorage(new Dictionary<int, Dictionary<int, String>>())
				)
			};
		}
		#endregion

		#region Config/Marriages
		public static KeyDefaultValue[] DefaultMarriages()
		{
			return new KeyDefaultValue[]
			{
				new KeyDefaultValue
				(
					"MarriagesModule", new MarriagesStorage(new List<Marriage>())
				)
			};
		}
		#endregion

		string IServerPlugin.GetStatus()
		{
			return Defaults.versionString;
		}

		public override string ToString()
		{
			return "ZenteZo";
		}

		/// <summary>
		/// This runs before injection, so the config files are validated before the storages load
		/// them. An invalid settings file is not backed up. An invalid home file is backed up.
		/// </summary>
		public static void OnPreInject()
		{
			// Create Folder structure Required for plugin to run.
			// Checks existence of Storeables folders, adds them to local variables and checks content of files.
			Relays.CreateCheckFolderStructure();

			try
			{
				Defaults.BuildJsonSettingsList(Defaults.configSettingsCategories, Defaults.configDefaultPath)
					.ForEach(n => ErrorCheckers.IsValidJson(n, throwDefault: false, backupInvalid: false));

				// The home file list is built twice, once to test it for null and once to iterate
				// over it.
				if (Defaults.BuildJsonFilesList("UserHomes", Defaults.jsonDefaultUserHomesPath) != null)
				{
					Text.Write(ConsoleColor.Yellow, "Checking      ");
					Text.WriteLine(false, ConsoleColor.DarkGreen, "Home files ...");

					Log.LogMe("Checking home files.");

					Defaults.BuildJsonFilesList("UserHomes", Defaults.jsonDefaultUserHomesPath)
						.ForEach(j => ErrorCheckers.IsValidJson(j, throwDefault: false, backupInvalid: true));
				}
			}
			catch (Exception exc)
			{
				Exceptions.ExceptionConfigFilesContainErrors(exc);
			}
		}

		/// <summary>
		/// The order matters here. Updates and text file checks run first, then Reload fills the
		/// static settings. The timer and temp ban reloads rely on those settings, and the
		/// listeners and patches are applied last.
		/// </summary>
		public void Initialize(TimedTask timer)
		{
			Updates.UpdateOnInit();

			// Checks content of Motd file

			ErrorCheckers.InitialRequiredTxtsCheck(ErrorCheckers.ValidatablesTxts.Motd);

			// Checks content of Rules file

			ErrorCheckers.InitialRequiredTxtsCheck(ErrorCheckers.ValidatablesTxts.Rules);

			// Not required but more tidy
			ErrorCheckers.InitialRequiredTxtsCheck(ErrorCheckers.ValidatablesTxts.ServerChangelog);

			Reload();

			Relays.TimerMsgReload();

			Relays.TempBansReload();

			EventManager.RegisterListener(new OnLoginHandler());
			EventManager.RegisterListener(new PreventablesHandler());

			WelbetoHarmony.Patches.ApplyPatches();
		}

		/// <summary>
		/// Relays.Threads runs last, after the owner, tags and minting state have been set, so that
		/// the background threads see the final settings.
		/// </summary>
		public void OnPostEnable()
		{
			GeoLoc.CreateIPLogFolder(false);

			Updates.CheckCmdUpdates(Updates.updatedAddedCommands);

			Relays.OnPostEnable.IsLinux();

			Relays.OnPostEnable.ServerOwnerSetStatus();

			Relays.OnPostEnable.SetServerTags();

			Relays.OnPostEnable.MintingRightsStatus();

			Defaults.DisplayDefaultVersionAndName();
			Relays.Threads();
		}

		/// <summary>
		/// Reloads the general settings into the static fields. Initialize calls it, and it may
		/// also be called again at runtime.
		/// </summary>
		public static void Reload()
		{
			Relays.ReloadGeneral();
		}
	}
}
