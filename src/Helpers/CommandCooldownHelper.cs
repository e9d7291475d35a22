/*
 * Creates and looks up command cooldown timers in ZenteZoPlugin.commandCooldownsList.
 */
using System.Linq;
using ZenteZo.Entities;

namespace ZenteZo.Helpers;

public static class CommandCooldownHelper
{
    /// <summary>
    /// Matches the name exactly and case-sensitively, and returns the first entry or null.
    /// </summary>
    public static TimerCommandCooldown GetCommandCooldown(string name)
    {
        TimerCommandCooldown cooldown = ZenteZoPlugin.commandCooldownsList.FirstOrDefault(i => i.CommandName == name);
        return cooldown ?? null;
    }
    
    /// <summary>
    /// There is no duplicate check, and lookups return the earliest entry with a name.
    /// </summary>
    public static void CreateCommandCooldown(string commandName, float timerInMilliseconds)
    {
        TimerCommandCooldown cmdCooldown = new()
        {
            CommandName = commandName,
            TimeLeft = timerInMilliseconds,
            Active = false,
            Initiated = false
        };
        
        ZenteZoPlugin.commandCooldownsList.Add(cmdCooldown);
    }
}
