/*
 * Chat commands for saving a personal home point, teleporting to it or to the server spawn, and
 * administering the home teleport's cooldown timer and its calorie and global-currency fees. Every
 * command first asks Permissions.CanRunCommand and then calls either CommandAllowed or
 * CommandRejected, so a refused user gets no further work done. Settings exist in two places: the
 * loaded ZenteZoPlugin.userHomesSettings, which GoHome reads, and the "HomeTeleportModule" entry
 * in PluginSettings, which the admin commands fetch, change and store again. Cooldowns are
 * TimerHome objects: GoHome asks TimerHomes.CreateHomeTimer for one after a teleport, and the
 * reset and disable commands zero or clear the entries in ZenteZoPlugin.timerHomeList.
 */
using System.Linq;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Gameplay.Economy;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Depository;
using Eco.Gameplay.Systems.TextLinks;
using Display = ZenteZo.Helpers.Display;


namespace ZenteZo.Commands
{


    /// <summary>
    /// Holder of static chat command handlers. Each handler takes the calling User first, and any
    /// further parameter (a bool, a float or a target User) is an argument of the command.
    /// </summary>
    public class Homes : IChatCommandHandler
    {

        #region HOMEBASED

        /// <summary>
        /// Saves the caller's current position under the default home name from
        /// Defaults.defHomeName, so this command keeps a single home per user. An existing home is
        /// overwritten only when replaceExisting is passed as true.
        /// </summary>
        [ChatCommand("welbeto-SetHome", "Sets current location as your home.")]
        public static void CommandWelbetoSetHome(User user, bool replaceExisting = false)
        {
            string command = "welbeto-SetHome";
            // Permission gate shared by every command here: only after CanRunCommand succeeds does
            // CommandAllowed run and the body execute; otherwise CommandRejected is the only
            // action.
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                string name = Defaults.defHomeName; //defaultName
                // The Home is built from the position before the existence check, so it reflects
                // where the player stands when the command runs, even if the save is then refused.
                Home location = Helpers.Homes.MakeUserHome(user.Player.Position, name);
                // With replaceExisting false and a home already stored under the default name, the
                // save is refused. With true, or with no home yet, the else branch writes.
                if (Helpers.Homes.HomeExists(user, name) && !replaceExisting)
                {
                    ZenteZo.Helpers.Display.Errors.ErrorHomeAlreadyExists(user, command);
                }
                else
                {
                    try
                    {
                        // Set on the user's storage writes the home under the default name. Any
                        // exception from the storage lookup or the write is reported as a save
                        // error instead of propagating to chat.
                        ZenteZoPlugin.UserHomes.GetStorage(user).Set(name, location);
                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have successfully saved your home location."
                        });
                    }
                    catch (System.Exception)
                    {
                        ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }


        /// <summary>
        /// Teleports the caller to their stored home after passing these checks in order: settings
        /// present, home present, no running cooldown, enough calories, enough currency. Each
        /// failure sends an error and returns before any position change or charge.
        /// </summary>
        [ChatCommand("welbeto-GoHome", "Teleports you to your set home location.")]
        public static void CommandWelbetoTeleportHome(User user)
        {
            string command = "welbeto-GoHome";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // All settings flags are copied before the null check further down, so this method
                // reads the settings once at the start of the call; missing settings read as off.
                bool hasTimer = ZenteZoPlugin.userHomesSettings?.TimerEnabled ?? false;
                bool needsCalories = ZenteZoPlugin.userHomesSettings?.CostCaloriesEnabled ?? false;
                // totalCost and cost stay zero unless their fee is enabled. They are filled during
                // the checks and reused unchanged when charging after the teleport.
                float totalCost = 0;
                float cost = default(float);
                bool needsCoins = ZenteZoPlugin.userHomesSettings?.CostGlobalCurrencyEnabled ?? false;
                // Evaluated up front even when the coin fee is off. It decides whether the fee can
                // be checked now and whether it is charged later.
                bool hasGlobalCurrency = Financial.AnyIsGlobalCurrency();
                Currency currency = null;
                BankAccount userAccount = user.BankAccount;
                // Fees are credited to the server treasury account returned by the economy's
                // BankAccountManager.
                BankAccount treasuryAccount = Eco.Gameplay.Economy.BankAccountManager.Obj.Treasury();
                // The home is fetched before the settings null check, so it is looked up even when
                // the command then fails on missing settings.
                Home getHome = Helpers.Homes.GetUserHome(user);
                // With settings missing, an error with separate log and player texts is reported
                // and nothing further happens.
                if (ZenteZoPlugin.userHomesSettings == null)
                {
                    ZenteZo.Helpers.Display.Errors.Error(user, command, "Unable to read home teleport settings from file.", null, "Unable to read home teleport settings file.");
                }
                else
                {
                    // With no stored home, the caller is pointed at welbeto-SetHome.
                    if (getHome == null)
                    {
                        ZenteZo.Helpers.Display.Errors.Error(user, command, "You don't have home location set yet! Use <color=yellow>welbeto-SetHome</color> to record your home location.");
                    }
                    else
                    {
                        // A running cooldown blocks the teleport. When a timer exists with
                        // TimeLeft above zero, the caller only gets the formatted remaining time
                        // and the method returns without charging anything.
                        if (hasTimer)
                        {
                            TimerHome getTimer = ZenteZo.Helpers.TimerHomes.GetUserHomeTimer(user);
                            if (getTimer != null && getTimer.TimeLeft > 0)
                            {
                                ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                                {
                                    ZenteZo.Helpers.Shortcuts.Text.FormatTimeTimers(getTimer)
                                });
                                return;
                            }
                        }
                        if (needsCalories)
                        {
                            // Example: with CostCaloriesAmount 50, a stomach at 40 calories is
                            // refused with a message naming 50. Exactly 50 passes because the
                            // check is strictly less-than.
                            cost = ZenteZoPlugin.userHomesSettings.CostCaloriesAmount;
                            if (user.Stomach.Calories < cost)
                            {
                                ZenteZo.Helpers.Display.Errors.Error(user, command, "Unable to teleport user. Insuficcient calories.", null, ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                {
                                    "Unable to teleport. You need at least <color=yellow>",
                                    cost.ToString(),
                                    "</color> calories."
                                }));
                                return;
                            }
                        }
                        if (needsCoins)
                        {
                            if (hasGlobalCurrency)
                            {
                                // The default currency is resolved only here, so currency stays
                                // null whenever the coin fee is off or no global currency exists.
                                // The charge block below is guarded by the same two flags.
                                Eco.Gameplay.Utils.CurrencyHandle globalCurrency = Eco.Gameplay.Economy.CurrencyManager.Obj.DefaultCurrency;
                                currency = globalCurrency.Currency;
                                totalCost = ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyAmount;
                                // The first test only asks whether the account holds any of the
                                // currency at all. That case gets its own message before the
                                // amount is compared.
                                bool has = Financial.IsCurrencyOnAccount(currency, userAccount);
                                if (!has)
                                {
                                    Display.Errors.Error(user, command, "Not enough coins to cover teleport costs", null, ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                    {
                                        "You do not have any ", currency.UILink(),
                                        " to cover teleport fee."
                                    }));
                                    return;
                                }

                                // Example: with CostGlobalCurrencyAmount 10 and a holding of 7,
                                // the caller is told they need 10 and have only 7, and no teleport
                                // occurs. A holding of exactly 10 passes.
                                float userAccounthasAmount = userAccount.GetCurrencyHoldingVal(currency);
                                if (userAccounthasAmount < totalCost)
                                {
                                    Display.Errors.Error(user, command, "Not enough coins to cover teleport costs", null,
                                        ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                        {
                                            "You need at lest<color=red> ", totalCost.ToString(), "</color> ",currency.UILink(),
                                            " on your ", userAccount.UILink(), " to cover travel costs."
                                        }), ZenteZo.Helpers.Shortcuts.Text.Con(new string[] {
                                            " You have only ", "<color=yellow> ", userAccounthasAmount.ToString(), "</color> ", currency.UILink()
                                        }));
                                    return;
                                }

                            }
                            else
                            {
                                // Without a global currency the fee cannot be collected, so it is
                                // switched off in the loaded settings only and the teleport goes
                                // ahead for free. This call does not write the change to the
                                // stored settings, and the charge block's hasGlobalCurrency test
                                // keeps anything from being deducted.
                                ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyEnabled = false;
                                ZenteZo.Helpers.Display.Errors.ErrorConsole("No global currency set on server, while currency cost for home teleport is required", "Switching it off for now.");
                            }
                        }
                        try
                        {
                            // The teleport happens first. The timer, calorie and coin steps below
                            // run only if SetPosition returns, and any exception in this block is
                            // reported with its message rather than reaching the chat system.
                            user.Player.SetPosition(getHome.Location);
                            if (hasTimer)
                            {
                                // The timer is fetched again because the earlier lookup was scoped
                                // to the cooldown check. Reaching this point means any existing
                                // timer has no time left.
                                TimerHome getTimer = Helpers.TimerHomes.GetUserHomeTimer(user);
                                //check if time left
                                if (getTimer == null || getTimer.TimeLeft <= 0)
                                {
                                    // An expired existing timer has Initiated set to false. Only a
                                    // user with no timer at all gets a new one from
                                    // TimerHomes.CreateHomeTimer.
                                    if (getTimer != null && getTimer.TimeLeft <= 0) { getTimer.Initiated = false; }
                                    if (getTimer == null)
                                    {
                                        Helpers.TimerHomes.CreateHomeTimer(user);
                                    }
                                }
                            }
                            if (needsCalories)
                            {
                                // Calories are deducted only after the teleport, using the same
                                // cost that passed the stomach check above.
                                user.Stomach.UseCalories(cost);
                                ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                                {
                                ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                {
                                    "Spent <color=red>",
                                    cost.ToString(),
                                    "</color>  calories due to travelling."
                                })
                                });

                            }
                            if (needsCoins && hasGlobalCurrency)
                            {
                                // The fee moves as two balance changes followed by a ledger entry:
                                // the negative amount on the caller's account and the same
                                // positive amount on the treasury. Example: a fee of 10 takes 10
                                // from the user and adds 10 to the treasury.
                                userAccount.AddCurrency(currency, -totalCost);
                                treasuryAccount.AddCurrency(currency, totalCost);
                                Eco.Gameplay.Economy.AccountLedger.AddTransaction(userAccount, treasuryAccount, user, currency, totalCost, "Home teleport fee.");
                                ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                                {
                                ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                {
                                    "You have paid <color=red>",
                                    totalCost.ToString(),
                                    currency.UILink(),
                                    "</color> for home teleport service."
                                })
                                });
                                ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                                {
                                    ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                                    {
                                        "Fee has been transferred to ", treasuryAccount.UILink()
                                    })
                                });

                            }

                        }
                        catch (System.Exception ex)
                        {
                            // Catches exceptions from the teleport and from every step after it,
                            // passing ex.Message to both the log part and the player part of the
                            // error.
                            ZenteZo.Helpers.Display.Errors.Error(user, command, "Cannot teleport user.", ex.Message, "Unable to teleport home", ex.Message);
                        }
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }


        /// <summary>
        /// Turns the GoHome cooldown on. It reads the stored HomeTeleportModule settings, sets
        /// TimerEnabled, stores the settings back and then calls ZenteZoPlugin.Reload.
        /// </summary>
        [ChatCommand("welbeto-HomeTimerEnable", "Enables cooldown timer for welbeto-GoHome command.")]
        public static void CommandWelbetoHomeTimerEnable(User user)
        {
            string command = "welbeto-HomeTimerEnable";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                try
                {   //read curr settings
                    // This reads the stored copy, not the loaded ZenteZoPlugin.userHomesSettings.
                    // A failure to read, store or reload lands in the catch as a save error.
                    ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");
                    bool settingsTimer = hsettings.TimerEnabled;
                    //edit settings      
                    if (!settingsTimer)
                    {
                        hsettings.TimerEnabled = true;
                        ZenteZoPlugin.PluginSettings.Set("HomeTeleportModule", hsettings);
                        ZenteZoPlugin.Reload();
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                            {"Successfully enabled home teleport cooldown timer module.",
                            " Command issued by ",
                             user.Name}), true, Log.LogType.Info);

                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have <color=#FFFF00>enabled</color> home teleport cooldown timer module."
                        });

                    }
                    else if (settingsTimer)
                    {
                        // Asking to enable an already enabled timer is reported as an error, and
                        // nothing is stored or reloaded.
                        string outMessage = "Home teleport cooldown timer is already enabled";
                        ZenteZo.Helpers.Display.Errors.Error(user, command, outMessage);
                    }

                }
                catch (System.Exception)
                {
                    ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }


        /// <summary>
        /// Turns the cooldown off. Besides storing TimerEnabled as false and reloading, it empties
        /// ZenteZoPlugin.timerHomeList, so every running cooldown is discarded at once.
        /// </summary>
        [ChatCommand("welbeto-HomeTimerDisable", "Disables cooldown timer for welbeto-GoHome command.")]
        public static void CommandWelbetoHomeTimerDisable(User user)
        {
            string command = "welbeto-HomeTimerDisable";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                try
                {   //read curr settings
                    ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");
                    bool settingsTimer = hsettings.TimerEnabled;
                    //edit settings      
                    if (settingsTimer)
                    {
                        hsettings.TimerEnabled = false;
                        // The list is cleared before the settings are stored, so an exception
                        // while storing still leaves the timers gone.
                        if (ZenteZoPlugin.timerHomeList.Count > 0)
                        {
                            ZenteZoPlugin.timerHomeList.Clear();
                        }
                        ZenteZoPlugin.PluginSettings.Set("HomeTeleportModule", hsettings);
                        ZenteZoPlugin.Reload();
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                            {"Successfully disabled  home teleport cooldown timer module.",
                            " Command issued by ",
                             user.Name}), true, Log.LogType.Info);

                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have <color=red>disabled</color> home teleport cooldown timer module."
                        });

                    }
                    else if (!settingsTimer)
                    {
                        // Asking to disable an already disabled timer only produces an error. The
                        // timer list is left untouched.
                        string outMessage = "Home teleport timer module is already disabled";
                        ZenteZo.Helpers.Display.Errors.Error(user, command, outMessage);
                    }

                }
                catch (System.Exception)
                {
                    ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }

        /// <summary>
        /// Changes the cooldown length, in minutes, used by GoHome. It needs
        /// ZenteZoPlugin.timerHomesEnabled and accepts values from 0.2 to 2000 inclusive.
        /// </summary>
        [ChatCommand("welbeto-SetHomeTimer", "Sets timer for <color=yellow>/welbeto-GoHome</color> command.")]
        public static void CommandWelbetoSetTimerHome(User user, float minutes)
        {
            string command = "welbeto-SetHomeTimer";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // A disabled timer module ends the command with a module-disabled error before any
                // settings are read.
                if (!ZenteZoPlugin.timerHomesEnabled) { ZenteZo.Helpers.Display.Errors.ErrorModuleDisabled(user, command, "Timer on Home Teleport"); return; }
                try
                {
                    // The current value comes from the stored settings and is compared with exact
                    // float equality before the range check. Re-sending the current value is
                    // therefore reported as already set, even if it lies outside the range.
                    float settingstimer = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule").TimerMinutes;
                    if (minutes == settingstimer)
                    {
                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "Timer is already set to that value."
                        });
                        // The already-set case is written to the log at Error level, although
                        // nothing is stored.
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                        {
                            "Requested timer to be set to ",
                            minutes.ToString(),
                            " minutes, but timer is already set to that value."
                        }), true, Log.LogType.Error);
                    }
                    else if (minutes < 0.2 || minutes > 2000)
                    {
                        // minutes is widened to double for the comparison with 0.2. Since 0.2f
                        // widens to about 0.2000000030, which is not below 0.2, an entered 0.2 is
                        // accepted; 0.19 and 2000.5 are refused.
                        ZenteZo.Helpers.Display.Errors.ErrorTimerWrongValue(user, command, minutes);
                    }
                    else
                    {
                        // The settings are read a second time for the write. The stored
                        // TimerMinutes changes first, then Reload runs.
                        ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");
                        hsettings.TimerMinutes = minutes;
                        ZenteZoPlugin.PluginSettings.Set("HomeTeleportModule", hsettings);
                        ZenteZoPlugin.Reload();
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                        {
                            "Successfully set the new home teleport timer cooldown value to ",
                            minutes.ToString(),
                            "minutes. Command issued by ",
                            user.Name
                        }), true, Log.LogType.Info);
                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have set home teleport <color=yellow>cooldown timer</color> to <color=white>",
                            minutes.ToString(),
                            "</color> minutes."
                        });
                    }
                }
                catch (System.Exception)
                {
                    ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// Clears one target user's running cooldown so they can use GoHome at once. It requires
        /// the timer module to be enabled.
        /// </summary>
        [ChatCommand("welbeto-HomeTimerReset", "Reduces ongoing cooldown of user's timer to 0, so they can teleport again.")]
        public static void CommandWelbetoHomeTimerReset(User user, User targetUser)
        {
            string command = "welbeto-HomeTimerReset";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                if (!ZenteZoPlugin.timerHomesEnabled) { Display.Errors.ErrorModuleDisabled(user, command, "Timer on Home Teleport"); return; }
                TimerHome getTarget = ZenteZo.Helpers.TimerHomes.GetUserHomeTimer(targetUser);
                // A missing timer and one already at zero are treated alike: the caller is told
                // there is nothing to reset, a log entry is written and nothing changes.
                if (getTarget == null || getTarget.TimeLeft <= 0)
                {
                    ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                    {
                        "This user's home teleport cooldown is already at zero. Nothing to reset."
                    });
                    ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                    {
                        "Cannot reset home teleport cooldown timer for user ",
                        targetUser.Name,
                        " it is already at zero minutes."
                    }), true, Log.LogType.Error);
                }
                else if (getTarget != null && getTarget.TimeLeft > 0)
                {
                    // Active is set to false and TimeLeft to zero. GoHome's cooldown check only
                    // blocks while TimeLeft is above zero, so the target can teleport immediately.
                    getTarget.Active = false;
                    getTarget.TimeLeft = 0;
                    ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                    {
                        "Home teleport cooldown timer for user ",
                        targetUser.UILink(),
                        " has been reset."
                    });
                    // Both the issuer and the target receive a message, each containing a link to
                    // the other user.
                    ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[]
                    {
                        user.UILink(),
                        " has reset your home teleport cooldown timer."
                    });
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }


        /// <summary>
        /// Zeroes every timer in ZenteZoPlugin.timerHomeList and tells the affected online users.
        /// Unlike the single-user reset, it does not check whether the timer module is enabled.
        /// </summary>
        [ChatCommand("welbeto-HomeTimerResetAll", "Reduces active cooldown timers of all users to 0.")]
        public static void CommandWelbetoHomeTimerResetAll(User user)
        {
            string command = "welbeto-HomeTimerResetAll";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // Refers to the plugin's shared timer list itself, not a copy.
                var getTargetList = ZenteZoPlugin.timerHomeList;

                // For a null or empty list, a warning is logged, the caller is told there are no
                // timers, and the method returns.
                if (getTargetList == null || getTargetList.Count <= 0)
                {
                    ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                    {
                        "There are currently no active teleport home cooldown timers."
                    });
                    ZenteZo.Helpers.Shortcuts.Text.WriteLine("Cannot reset home teleport cooldown timer for everyone, as there are no active / ongoing timers present on any of the users.", true, Log.LogType.Warn);
                    return;
                }

                if (getTargetList.Count > 0)
                {
                    // Work happens only if at least one timer still has time left. When every
                    // listed timer is already at zero, the method ends without any message to the
                    // caller.
                    if (getTargetList.Any(t => t.TimeLeft > 0))
                    {
                        // Every listed timer is reset, including ones already at zero, not just
                        // those with time left.
                        getTargetList.ForEach(t => t.Active = false);
                        getTargetList.ForEach(t => t.TimeLeft = 0);
                        // Notified users are the online users who own any timer in the list,
                        // matched by OwnerId against the user Id. Owners whose timer was already
                        // at zero are notified too, and offline owners are not. Example: with
                        // owners A and B and only A online, only A gets a message.
                        var onlineTimerUsers = UserManager.OnlineUsers.ToList().FindAll(u => getTargetList.Any(t => t.OwnerId == u.Id));
                        onlineTimerUsers.ForEach(t =>
                        {
                            ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(t, true, new string[]
                            {
                                "User: ", user.UILink(), " has reset your home teleport timer."
                            });
                        });

                        // Builds the affected-user text by passing each online user's link,
                        // followed by a space, to Text.Con. Offline owners do not appear in it.
                        var outputNames = ZenteZo.Helpers.Shortcuts.Text.Con(onlineTimerUsers.SelectMany(x => new string[] { x.UILink() + " " }).ToArray());

                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                             "All running home teleports cooldown timers have been reset, affected users: ", outputNames
                        });
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine("All running home teleports cooldown timers have been reset", true, Log.LogType.Info);
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        #endregion

        #region SPAWNBASED

        /// <summary>
        /// Teleports the caller to the server spawn returned by Helpers.Homes.GetSpawnLocation. No
        /// cooldown, calorie or currency rule applies, and the position change is not wrapped in a
        /// try block.
        /// </summary>
        [ChatCommand("welbeto-GoSpawn", "Teleports you to the set spawn location on server.")]
        public static void CommandWelbetoTeleportSpawn(User user)
        {
            string command = "welbeto-GoSpawn";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                Home getSpawnLocation = Helpers.Homes.GetSpawnLocation();
                if (getSpawnLocation == null)
                {
                    ZenteZo.Helpers.Display.Errors.Error(user, command, "Spawn location is not available on this server.");
                }
                else
                {

                    // The player message and the info log are sent only after SetPosition returns.
                    user.Player.SetPosition(getSpawnLocation.Location);
                    ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                    {
                            "You have been teleported to the server's spawn location."
                    });
                    ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                    {
                        user.Name,
                        " has teleported themseleves to server's spawn location."
                    }), true, Log.LogType.Info);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        #endregion


        /// <summary>
        /// Switches the calorie fee of GoHome on or off. trueFalse is the wanted state, and the
        /// current state is read from the loaded ZenteZoPlugin.userHomesSettings.
        /// </summary>
        [ChatCommand("welbeto-HomeRequireCalories", "Enable or disable calories cost for <color=yellow>welbeto-GoHome</color> command.")]
        public static void CommandWelbetoHomeRequireCalories(User user, bool trueFalse)
        {
            string command = "welbeto-HomeRequireCalories";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // The decision uses the loaded settings, while hsettings is a fresh read of the
                // stored HomeTeleportModule entry. On a change, both are updated so the running
                // copy and the stored copy agree.
                bool settings = ZenteZoPlugin.userHomesSettings.CostCaloriesEnabled;
                ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");

                if (trueFalse)
                {
                    if (!settings)
                    {
                        ZenteZoPlugin.userHomesSettings.CostCaloriesEnabled = true;
                        hsettings.CostCaloriesEnabled = true;
                        // Writing is handed to General.SetHomeTeleportSettings, which receives the
                        // caller and command name along with the settings. The loaded value is
                        // already changed before this call.
                        ZenteZo.Helpers.General.SetHomeTeleportSettings(hsettings, user, command);
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                        {
                            "Set Require Calories for Home teleport to true.",
                            " Command issued by ",
                            user.Name
                        }), true, Log.LogType.Info);

                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have <color=#FFFF00>enabled</color> calories requirement for Home Teleport."
                        });

                    }
                    else if (settings)
                    {
                        // Requesting the state that is already in effect is reported as already
                        // enabled or already disabled, and nothing is written.
                        ZenteZo.Helpers.Display.Errors.ErrorAlreadyEnabled(user, command, "Home teleport - require calories");
                    }
                }
                else if (!trueFalse)
                {
                    if (settings)
                    {
                        ZenteZoPlugin.userHomesSettings.CostCaloriesEnabled = false;
                        hsettings.CostCaloriesEnabled = false;
                        ZenteZo.Helpers.General.SetHomeTeleportSettings(hsettings, user, command);
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                        {
                            "Successfully disabled calories requirement for Home Teleport.",
                            " Command issued by ",
                            user.Name
                        }), true, Log.LogType.Info);

                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have <color=#FFFF00>disabled</color> calories requirement for Home Teleport."
                        });

                    }
                    else
                    {
                        ZenteZo.Helpers.Display.Errors.ErrorAlreadyDisabled(user, command, "Calories requirement - home teleport.");
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// Switches the global-currency fee of GoHome. Enabling is refused when the server has no
        /// global currency; disabling never needs one.
        /// </summary>
        [ChatCommand("welbeto-HomeRequireCost", "Enable or disable global currency cost for <color=yellow>welbeto-GoHome</color> command.")]
        public static void CommandWelbetoHomeRequireCost(User user, bool trueFalse)
        {
            string command = "welbeto-HomeRequireCost";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // As with the calorie switch, the current state comes from the loaded settings,
                // and on a change both the loaded and stored copies are updated.
                bool settings = ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyEnabled;
                ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");

                if (trueFalse)
                {
                    if (!settings)
                    {
                        // This matches GoHome, which otherwise switches the fee off at teleport
                        // time when no global currency exists.
                        if (ZenteZo.Helpers.Financial.AnyIsGlobalCurrency())
                        {
                            ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyEnabled = true;
                            hsettings.CostGlobalCurrencyEnabled = true;
                            ZenteZo.Helpers.General.SetHomeTeleportSettings(hsettings, user, command);
                            ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                            {
                            "Set Require Currency for Home teleport to true.",
                            " Command issued by ",
                            user.Name
                            }), true, Log.LogType.Info);

                            ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                            {
                            "You have <color=#FFFF00>enabled</color> global currency requirement for Home Teleport."
                            });
                        }
                        else
                        {
                            ZenteZo.Helpers.Display.Errors.ErrorNoGlobalCurrency(user, command);
                        }
                    }
                    else if (settings)
                    {
                        ZenteZo.Helpers.Display.Errors.ErrorAlreadyEnabled(user, command, "Home teleport - require currency");
                    }
                }
                else if (!trueFalse)
                {
                    if (settings)
                    {
                        ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyEnabled = false;
                        hsettings.CostGlobalCurrencyEnabled = false;
                        ZenteZo.Helpers.General.SetHomeTeleportSettings(hsettings, user, command);
                        ZenteZo.Helpers.Shortcuts.Text.WriteLine(ZenteZo.Helpers.Shortcuts.Text.Con(new string[]
                        {
                            "Successfully disabled global currency requirement for Home Teleport.",
                            " Command issued by ",
                            user.Name
                        }), true, Log.LogType.Info);
                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "You have <color=#FFFF00>disabled</color> global currency requirement for Home Teleport."
                        });

                    }
                    else
                    {
                        ZenteZo.Helpers.Display.Errors.ErrorAlreadyDisabled(user, command, "Global currency requirement - home teleport.");
                    }
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// Sets the currency fee charged by GoHome. It needs a global currency and an amount above
        /// 0.1 and at most 10000, so 0.1 itself is refused and 10000 is accepted.
        /// </summary>
        [ChatCommand("welbeto-HomeCostAmount", "Set global currency amount users pay for teleporting home.")]
        public static void CommandWelbetoHomeCostAmount(User user, float amount)
        {
            string command = "welbeto-HomeCostAmount";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // The stored settings are read before the currency and range checks, so they are
                // fetched even for a rejected request.
                ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");
                if (Financial.AnyIsGlobalCurrency())
                {
                    if (amount > 0.1f && amount <= 10000)
                    {
                        try
                        {
                            // The new amount is applied to the loaded settings, which GoHome reads
                            // when it charges the fee, and to the copy that is saved.
                            ZenteZoPlugin.userHomesSettings.CostGlobalCurrencyAmount = amount;
                            hsettings.CostGlobalCurrencyAmount = amount;
                            // The settings are stored through Files.SaveHomeTeleportSettings with
                            // no Reload, unlike the timer commands. The loaded amount was already
                            // set just above, so GoHome uses the new amount even if this save
                            // throws.
                            ZenteZo.Helpers.Files.SaveHomeTeleportSettings(hsettings);
                            ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                            {
                            "Successfully set global currency cost to <color=yellow> ",
                            amount.ToString(),"</color>"
                            });
                        }
                        catch (System.Exception)
                        {
                            ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                        }
                    }
                    else
                    {
                        ZenteZo.Helpers.Display.Errors.Error(user, command, "Amount must be between 0.1 and 10000");
                    }
                }
                else
                {
                    ZenteZo.Helpers.Display.Errors.ErrorNoGlobalCurrency(user, command);
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }

        /// <summary>
        /// Sets the calorie fee with the same limits as the currency amount (above 0.1, at most
        /// 10000) but without requiring a global currency.
        /// </summary>
        [ChatCommand("welbeto-HomeCaloriesAmount", "Set calories amount users pay to teleport home.")]
        public static void CommandWelbetoHomeCaloriesAmount(User user, float amount)
        {
            string command = "welbeto-HomeCaloriesAmount";
            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                ZenteZo.Depository.UserHomesStorage hsettings = ZenteZoPlugin.PluginSettings.Get<ZenteZo.Depository.UserHomesStorage>("HomeTeleportModule");
                // Example: 0.1 fails the strict greater-than and gets the range message; 0.5 and
                // 10000 pass; 10000.5 fails.
                if (amount > 0.1f && amount <= 10000)
                {
                    try
                    {
                        // GoHome reads the calorie cost from the loaded settings both when
                        // checking the stomach and when deducting calories; the saved copy gets it too.
                        ZenteZoPlugin.userHomesSettings.CostCaloriesAmount = amount;
                        hsettings.CostCaloriesAmount = amount;
                        // Storing works as for the currency amount: no Reload follows, and the
                        // loaded cost set just above stays in effect even if this save throws.
                        ZenteZo.Helpers.Files.SaveHomeTeleportSettings(hsettings);
                        ZenteZo.Helpers.Shortcuts.Chat.SendPlayerConf(user, true, new string[]
                        {
                            "Successfully set calories cost to <color=yellow> ",
                            amount.ToString(),"</color>"
                        });
                    }
                    catch (System.Exception)
                    {
                        ZenteZo.Helpers.Display.Errors.ErrorSavingData(user, command);
                    }
                }
                else
                {
                    ZenteZo.Helpers.Display.Errors.Error(user, command, "Amount must be between 0.1 and 10000");
                }
            }
            else
            {
                Permissions.CommandRejected(user, command);
            }
        }


    }

}
