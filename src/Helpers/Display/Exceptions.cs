using System;
using Eco.Gameplay.Players;

namespace ZenteZo.Helpers.Display;

/// <summary>
/// Reports of caught exceptions, with the exception message.
/// </summary>
internal static class Exceptions
{
	/// <summary>
	/// A config save or reload failed: console, log and the player's chat.
	/// </summary>
	public static void ExceptionConfigReload(User user, string command, Exception e)
	{
		string line = "There was a problem saving or reloading configs!";
		Errors.Error(user, command, line, e.Message, line, e.Message);
	}

	/// <summary>
	/// The config files failed validation before injection: console and log only.
	/// </summary>
	public static void ExceptionConfigFilesContainErrors(Exception e)
	{
		Errors.ErrorConsole("Your config files contain errors. Fix them, or delete them to have them built again.", null, e.Message);
	}
}
