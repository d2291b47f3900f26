/*
 * Logging helpers that write formatted messages to the debug output, each tagged with a severity
 * letter and a fixed component label so the lines can be filtered.
 */
using System.Diagnostics;

namespace BRARIBEX.Customization
{
	class LogUtil
	{
		/// <summary>
		/// Debug.WriteLine calls are compiled out unless DEBUG is defined, so these messages appear
		/// only in debug builds.
		/// </summary>
		public static void Error(string format, params object[] args)
		{
			Debug.WriteLine("[A][E][BRARIBEXCust] " + format, args);
		}

		public static void Fatal(string format, params object[] args)
		{
			Debug.WriteLine("[A][F][BRARIBEXCust] " + format, args);
		}

		public static void Info(string format, params object[] args)
		{
			Debug.WriteLine("[A][I][BRARIBEXCust] " + format, args);
		}

		public static void Reg(string format, params object[] args)
		{
			Debug.WriteLine("[A][R][BRARIBEXCust] " + format, args);
		}

		public static void Warning(string format, params object[] args)
		{
			Debug.WriteLine("[A][W][BRARIBEXCust] " + format, args);
		}
	}
}
