/*
 * Sends plugin messages to the NLog logger named ZenteZo: both LogMe overloads join their string
 * parts with no separator and pass the text to LogTypeSelect, which calls the NLog method for the
 * chosen level.
 */
using NLog;

namespace ZenteZo
{
	/// <summary>
	/// Thin wrapper over the NLog logger named "ZenteZo".
	/// </summary>
	internal class Log
	{
		//https://nlog-project.org/documentation/

		private static readonly Logger logger = LogManager.GetLogger("ZenteZo");

		public enum LogType
		{
			//Log type written and saved into Log file

			Info,
			Error,
			Debug,
			Warn
		};


		public static void LogMe(params string[] strings)
		{
			string printTxt = string.Concat(strings);
			LogTypeSelect(printTxt, LogType.Info);
		}

		public static void LogMe(LogType logType = LogType.Info, params string[] strings)
		{
			string printTxt = string.Concat(strings);
			LogTypeSelect(printTxt, logType);
		}

		/// <summary>
		/// Each level is tested on its own, so a value outside the enum matches no branch and
		/// nothing is logged.
		/// </summary>
		public static void LogTypeSelect(string message, LogType logType)
		{
			if (logType == LogType.Info)
			{
				logger.Info(message);
			}

			if (logType == LogType.Error)
			{
				logger.Error(message);
			}

			if (logType == LogType.Warn)
			{
				logger.Warn(message);
			}

			if (logType == LogType.Debug)
			{
				logger.Debug(message);
			}
		}
	}
}
