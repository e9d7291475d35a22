/*
 * Runs forever as a one-second polling loop that keeps background workers and the chat logger in
 * step with plugin settings. On each pass, when TimersEnabledEligigle finds work, it starts an
 * initializer, a triggerer and a ticker thread from Handler, each only if the thread recorded for
 * that role is null or has finished. It then registers or unregisters the chat logger listener to
 * match ZenteZoPlugin.logChat, and chatLoggerActive keeps either call from repeating on later
 * passes.
 */
using ZenteZo.EventListeners.Timers;
using System;
using System.Threading;
using Eco.Core.Utils;
using ZenteZo.Helpers.Display;
using Asphalt.Api.Event;
using Log = ZenteZo.Log;
using ZenteZo.EventListeners.Events;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo
{
	public class FeaturesEnabler
	{
		/// <summary>
		/// Last thread per timer role, which MainEnabler checks through ThreadFreeOrNull before it
		/// starts another; volatile so each read takes the current value.
		/// </summary>
		public static volatile Thread initilizerLastThread = null;
		public static volatile Thread triggererLastThread = null;
		public static volatile Thread tickerLastThread = null;
		public static volatile bool chatLoggerActive = false;
		/// <summary>
		/// A single listener instance is kept so that UnregisterListener receives the same object
		/// that RegisterListener was given.
		/// </summary>
		private static readonly object chatLoggerHandler = new ChatLoggerHandler();

		public static void MainEnabler()
		{
			while (true)
			{
				if (TimersEnabledEligigle())
				{
					if (ThreadFreeOrNull(initilizerLastThread))
					{
						try
						{
							Thread initializerThread = new Thread(Handler.Initializers) { Name = "TimersInitilizationHandler" };
							initializerThread.Start();
						}
						catch (Exception e)
						{
							Errors.ErrorConsoleStartingThread("Features Timers Initializer", e, true);
						}
					}

					if (ThreadFreeOrNull(triggererLastThread))
					{
						try
						{
							Thread triggererThread = new Thread(Handler.Triggerers) { Name = "TimersTriggererHandler" };
							triggererThread.Start();
						}
						catch (Exception e)
						{
							Errors.ErrorConsoleStartingThread("Features Timers Triggerer", e, true);
						}
					}

					if (ThreadFreeOrNull(tickerLastThread))
					{
						try
						{
							Thread tickerThread = new Thread(Handler.Tickers) { Name = "TimersTickerHandler" };
							tickerThread.Start();
						}
						catch (Exception e)
						{
							Errors.ErrorConsoleStartingThread("Features Timers Ticker", e, true);
						}
					}
				}
				
				if (ZenteZoPlugin.logChat)
				{
					if(!chatLoggerActive) 
					{
						try
						{
							EventManager.RegisterListener(chatLoggerHandler);
							chatLoggerActive = true;
							Text.WriteLine("Chat Logger handler activated.", true, Log.LogType.Info);
						}
						catch (Exception e)
						{
							Errors.ErrorConsole("Unable to activate chatlogger, disabling module.", null, e.Message, true);
							// Turning logChat off stops the loop from retrying registration every
							// second, and because chatLoggerActive stays false the else branch
							// does not try to unregister.
							ZenteZoPlugin.logChat = false;
						}
					}
				}
				else if(chatLoggerActive)
					try
					{
						EventManager.UnregisterListener(chatLoggerHandler);
						// Cleared only after a successful unregister, so a failed call is retried
						// on the next pass.
						chatLoggerActive = false;
						Text.WriteLine("Chat Logger handler deactivated.", true, Log.LogType.Info);
					}
					catch (Exception e)
					{
						Errors.ErrorConsole("Unable to unregister chatlog handler.", null, e.Message, true);
					}

				Thread.Sleep(1000);
			}
		}

		public static bool TimersEnabledEligigle()
		{
			bool scheduledMessages = ZenteZoPlugin.scheduledMessagesList != null && ZenteZoPlugin.scheduledMessagesList.Count > 0;
			bool timerMessages = ZenteZoPlugin.timerMessagesList != null && ZenteZoPlugin.timerMessagesList.Count > 0;
			bool timerHomes = ZenteZoPlugin.timerHomeList != null && ZenteZoPlugin.timerHomeList.Count > 0;
			bool aTempbans = ZenteZoPlugin.tempBans.TempBansList != null && ZenteZoPlugin.tempBans.TempBansList.Count > 0;
			bool aCommandCooldowns = ZenteZoPlugin.commandCooldownsList != null && ZenteZoPlugin.commandCooldownsList.Count > 0;

			bool aMsgEnabled = scheduledMessages || timerMessages || timerHomes;

			// Message timers need both a module flag and a non-empty list, but any flag pairs with
			// any list: timerMsgsEnabled true with only scheduled messages present gives true.
			// Non-empty temp bans or command cooldowns give true on their own, with no flag
			// needed.
			if (((ZenteZoPlugin.scheduledMsgsEnabled || 
				ZenteZoPlugin.timerMsgsEnabled ||
				ZenteZoPlugin.timerHomesEnabled) && aMsgEnabled) || aTempbans || aCommandCooldowns)
				return true;

			return false;
		}

		private static bool ThreadFreeOrNull(Thread thread)
		{
			if (thread == null || !thread.IsAlive)
				return true;
			else
				return false;
		}
	}
}
