/*
 * Three endless loops drive every timer class once per second: one calls all Initializers, one all
 * Triggerers and one all Tickers. Each loop is meant to run on its own thread. Each loop stores
 * its current thread in FeaturesEnabler, then checks FeaturesEnabler.TimersEnabledEligigle and
 * exits when that returns false. Command cooldowns and temp bans run on every pass. Timer
 * messages, scheduled messages and home timers run only while their ZenteZoPlugin flags are set,
 * so switching a flag off mid-run stops that module's updates from the next pass on.
 */
using System.Threading;

namespace ZenteZo.EventListeners.Timers
{
    internal class Handler
    {
        public static void Initializers()
        {
            while (true)
            {
                // Recorded on every pass, before the exit check, so FeaturesEnabler always holds
                // the thread that last ran this loop.
                FeaturesEnabler.initilizerLastThread = Thread.CurrentThread;
                if (!FeaturesEnabler.TimersEnabledEligigle())
                {
                    break;
                }

                CommandCooldownTimer.Initializer();
                TempBansTimer.Initializer();

                if (ZenteZoPlugin.timerMsgsEnabled)
                {
                    TimerMessagesTimer.Initializer();
                }

                if (ZenteZoPlugin.scheduledMsgsEnabled)
                {
                    ScheduledMessagesTimer.Initializer();
                }

                if (ZenteZoPlugin.timerHomesEnabled)
                {
                    HomeTimersTimer.Initializer();
                }

                Thread.Sleep(1000);
            }
        }
        public static void Triggerers()
        {
            while (true)
            {
                FeaturesEnabler.triggererLastThread = Thread.CurrentThread;
                if (!FeaturesEnabler.TimersEnabledEligigle())
                {
                    break;
                }

                CommandCooldownTimer.Triggerer();
                TempBansTimer.Triggerer();

                if (ZenteZoPlugin.timerMsgsEnabled)
                {
                    TimerMessagesTimer.Triggerer();
                }

                if (ZenteZoPlugin.scheduledMsgsEnabled)
                {
                    ScheduledMessagesTimer.Triggerer();
                }


                if (ZenteZoPlugin.timerHomesEnabled)
                {
                    HomeTimersTimer.Triggerer();
                }

                Thread.Sleep(1000);
            }
        }
        public static void Tickers()
        {
            while (true)
            {
                FeaturesEnabler.tickerLastThread = Thread.CurrentThread;
                if (!FeaturesEnabler.TimersEnabledEligigle())
                {
                    break;
                }

                CommandCooldownTimer.Ticker();
                TempBansTimer.Ticker();


                if (ZenteZoPlugin.timerMsgsEnabled)
                {
                    TimerMessagesTimer.Ticker();
                }

                if (ZenteZoPlugin.scheduledMsgsEnabled)
                {
                    ScheduledMessagesTimer.Ticker();
                }


                if (ZenteZoPlugin.timerHomesEnabled)
                {
                    HomeTimersTimer.Ticker();
                }

                // The one-second sleep pairs with the 1000 ms or one second every Ticker
                // subtracts, so TimeLeft follows wall time only roughly, because the work done
                // before the sleep lengthens each pass.
                Thread.Sleep(1000);
            }
        }
    }
}
