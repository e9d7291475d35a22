using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ZenteZo.Depository;
using ZenteZo.Entities;

namespace ZenteZo.Helpers.Shortcuts;

/// <summary>
/// Console and log front end, plus the string helpers for chat and panels. A leading bool prints
/// the "[ZenteZo] " prefix; a trailing ignoreEnabled true also writes the line to the log, false
/// keeps it on the console only (such callers log by themselves).
/// </summary>
internal static class Text
{
    private const ConsoleColor prefixColor = ConsoleColor.DarkGreen;
    private const ConsoleColor textColor = ConsoleColor.Gray;

    public static void WriteLine(string text, bool ignoreEnabled = false, Log.LogType logType = Log.LogType.Info)
    {
        Print(true, prefixColor, textColor, text, true, ignoreEnabled, logType);
    }

    public static void WriteLine(ConsoleColor color, string text, bool ignoreEnabled = false, Log.LogType logType = Log.LogType.Info)
    {
        Print(true, prefixColor, color, text, true, ignoreEnabled, logType);
    }

    public static void WriteLine(bool prefix, ConsoleColor color, string text, bool ignoreEnabled = false)
    {
        Print(prefix, prefixColor, color, text, true, ignoreEnabled, Log.LogType.Info);
    }

    public static void WriteLine(bool prefix, string text, bool ignoreEnabled = false)
    {
        Print(prefix, prefixColor, textColor, text, true, ignoreEnabled, Log.LogType.Info);
    }

    /// <summary>
    /// Always logs: the ErrorConsole* helpers only write to the console and the log.
    /// </summary>
    public static void WriteLine(bool prefix, ConsoleColor prefixColor, ConsoleColor textColor, string text, Log.LogType logType)
    {
        Print(prefix, prefixColor, textColor, text, true, true, logType);
    }

    public static void Write(ConsoleColor color, string text, bool ignoreEnabled = false)
    {
        Print(true, prefixColor, color, text, false, ignoreEnabled, Log.LogType.Info);
    }

    public static void Write(bool prefix, ConsoleColor color, string text, bool ignoreEnabled = false)
    {
        Print(prefix, prefixColor, color, text, false, ignoreEnabled, Log.LogType.Info);
    }

    /// <summary>
    /// The lock is re-entrant, so callers that hold it to keep a multi-part line together are fine.
    /// </summary>
    private static void Print(bool prefix, ConsoleColor prefixColor, ConsoleColor textColor, string text, bool newLine, bool log, Log.LogType logType)
    {
        lock (ZenteZoPlugin.threadConsoleWriterLocker)
        {
            if (prefix)
            {
                Console.ForegroundColor = prefixColor;
                Console.Write("[ZenteZo] ");
            }
            Console.ForegroundColor = textColor;
            Console.Write(newLine ? text + Environment.NewLine : text);
            Console.ResetColor();
        }
        if (log)
            Log.LogTypeSelect(text, logType);
    }

    /// <summary>
    /// Joins all the parts with no separator; null parts count as empty.
    /// </summary>
    public static string Con(params string[] parts)
    {
        return string.Concat(parts);
    }

    public static FormattableString Localize(string text)
    {
        return FormattableStringFactory.Create("{0}", text);
    }

    /// <summary>
    /// The stored form TempBansTimer parses back; do not change the format.
    /// </summary>
    public static string FormatDateTimeStore(DateTime date)
    {
        return date.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Short time text such as "1d 2h 5m"; days and hours show only when set.
    /// </summary>
    private static string ShortTime(TimeSpan time, bool withSeconds)
    {
        // Whole seconds, rounded up, so a fresh 90 minute timer reads 1h 30m and not 1h 29m.
        time = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(time.TotalSeconds)));
        string text = Con(time.Days > 0 ? time.Days + "d " : "", time.Days > 0 || time.Hours > 0 ? time.Hours + "h " : "", time.Minutes + "m");
        return withSeconds ? text + " " + time.Seconds + "s" : text;
    }

    public static string FormatTimeLeftShortTimers(TempBan ban)
    {
        return ShortTime(TimeSpan.FromMilliseconds(ban.TimeLeft), false);
    }

    public static string FormatTimeLeftShortTimers(ScheduledMessage message, bool withSeconds)
    {
        return ShortTime(message.TimeLeft, withSeconds);
    }

    public static string FormatTimeTimers(TimerHome timer)
    {
        return Con("You can travel home again in <color=yellow>", ShortTime(TimeSpan.FromMilliseconds(timer.TimeLeft), true), "</color>.");
    }

    public static string FormatTimeTimers(TempBan ban)
    {
        return Con("Time left: <color=yellow>", ShortTime(TimeSpan.FromMilliseconds(ban.TimeLeft), true), "</color>");
    }

    public static string FormatTimeTimers(TimerMessage message)
    {
        return Con("<color=white>", message.Title, "</color> every ", message.TimerMinutes.ToString(CultureInfo.InvariantCulture), " min, next in <color=yellow>", ShortTime(TimeSpan.FromMilliseconds(message.TimeLeft), true), "</color>");
    }

    public static string FormatTimeTimers(ScheduledMessage message, bool withSeconds)
    {
        return Con("<color=white>", message.Title, "</color> at <color=yellow>", message.Hour.ToString("D2"), ":", message.Minutes.ToString("D2"), "</color>, next in ", ShortTime(message.TimeLeft, withSeconds));
    }

    /// <summary>
    /// Inserts a line break after every n-th separator.
    /// </summary>
    public static string FormatNewLineEveryNSpaces(int n, char separator, string text)
    {
        StringBuilder sb = new StringBuilder();
        int count = 0;
        foreach (char c in text)
        {
            sb.Append(c);
            if (c == separator && ++count % n == 0)
                sb.Append("<br>");
        }
        return sb.ToString();
    }

    /// <summary>
    /// One panel row; the widths are the number of tab stops after a column. A row without a
    /// third column ends after the second.
    /// </summary>
    public static string TextDisplayColumn(string column1, int width1, string column2, int width2, string column3 = null)
    {
        return Con(column1, new string('\t', width1), column2, column3 == null ? null : new string('\t', width2) + column3);
    }

    public static string TextDisplayCommandColumn(Command command, int width1, int width2)
    {
        return TextDisplayColumn(command.CommandName, width1, command.PermissionLevel.ToString(), width2, command.Description);
    }

    /// <summary>
    /// One help section: the heading, then the commands with that tag in name order.
    /// </summary>
    public static string FormatCommandsTags(string title, CommandDescriptions.Tag tag)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Con("<size=24><color=yellow>", title, "</color></size>"));
        foreach (Command command in ZenteZoPlugin.commandsWithLevelsList.Where(c => c.TypeTag == tag).OrderBy(c => c.CommandName))
        {
            sb.AppendLine(TextDisplayCommandColumn(command, 1, 1));
        }
        return sb.ToString();
    }
}
