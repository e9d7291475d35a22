/*
 * Appends each chat message this handler receives to a log file named after the current local day,
 * creating the ChatLog folder and that day's file when they are missing. The handler runs at
 * Monitor priority. Directory creation, file creation and each write are all taken under the
 * plugin-wide chatLogFileWriterLocker, so messages arriving together write one at a time.
 */
using System;
using System.IO;
using Asphalt.Api.Event.PlayerEvents;
using Asphalt.Api.Event;
using ZenteZo.Helpers;
using Shortcuts = ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.EventListeners.Events
{
    /// <summary>
    /// Writes each chat line to a daily file under Mods/ZenteZo/Logs/ChatLog.
    /// </summary>
    public class ChatLoggerHandler
    {
        [EventHandler(EventPriority.Monitor)]
        public void OnChatMessageToLog(PlayerSendMessageEvent evt)
        {
            string playerName = Shortcuts.Text.Con("[", evt.Message.Sender, "]:");
            string message = evt.Message.Text;

            // Get the current date and time
            string currentDateTime = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            // Each entry is a timestamp, then the bracketed sender with a colon, then the text,
            // separated by single spaces.
            string logEntry = string.Join(" ", currentDateTime, playerName, message);
            // The name follows the local date, so messages after midnight go to a new
            // dd-MM-yyyy.log file.
            string fileNamePath = Shortcuts.Text.Con(DateTime.Now.ToString("dd-MM-yyyy"), ".log");

            string directoryPath = Path.Combine("Mods", "ZenteZo", "Logs", "ChatLog");
            // The path is relative, so it resolves against the process's current working
            // directory.
            string logPath = Path.Combine(directoryPath, fileNamePath);

            // If directory does not exist, create it
            if (!Directory.Exists(directoryPath))
            {
                try
                {
                    lock (ZenteZoPlugin.chatLogFileWriterLocker) Directory.CreateDirectory(directoryPath);
                }

                catch (Exception e)
                {
                    // A failure here is only reported; the method goes on, and the append below
                    // throws if the folder still does not exist.
                    Helpers.Display.Errors.ErrorConsoleCreateDirectory(directoryPath, e);
                }
            }
            // If file does not exist, create it
            if (!System.IO.File.Exists(logPath))
            {
                try
                {
                    lock (ZenteZoPlugin.chatLogFileWriterLocker) File.Create(logPath).Dispose();
                }
                catch (Exception e)
                {
                    Helpers.Display.Errors.ErrorConsoleCreateFile(fileNamePath, e);
                }
            }
            // Append the log entry to the log file
            lock (ZenteZoPlugin.chatLogFileWriterLocker)
            {
                // Opening with append set to true keeps the earlier entries in that day's file.
                using (StreamWriter writer = new StreamWriter(logPath, true))
                {
                    writer.WriteLine(logEntry);
                }
            }
        }
    }
}
