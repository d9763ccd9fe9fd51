using System;
using System.Collections.Generic;

namespace Dorvirel
{
	/// <summary>
	/// Decides whether a running app is a helper that runs beside games rather than a game.
	/// Matching ignores case on the app side only.
	/// </summary>
	internal class GameSupport
	{
		/// <summary>
		/// Static, so every instance shares one list, and each new instance replaces it.
		/// </summary>
		static List<string> KnownGameSupportApps;
		string filename = "GameSupportApps.json";

		/// <summary>
		///  For each application, check to see if it is a known
		///  gaming support app like Overwolf.
		/// </summary>
		/// <param name="processName"></param>
		/// <param name="friendlyName"></param>
		/// <returns>True if it is a known support app so can be hidden from the list</returns>
		public bool IsGameSupportApp(string processName, string friendlyName)
		{
			bool result = false;

			// Any exception, such as a null processName, is logged and the app is reported as not
			// a helper.
			try
			{
				// The process name is lower-cased before an exact lookup, so list entries must be
				// lower-case to match here.
				if (KnownGameSupportApps.Contains(processName.ToLower()))
				{
					result = true;
				}
				else if(friendlyName != null && friendlyName.Length > 0)
				{
					string lowFriendlyName = friendlyName.ToLower();

					if (KnownGameSupportApps.Contains(lowFriendlyName))
					{
						result = true;
					}

					// Substring match: a friendly name such as "Overwolf Launcher" matches the
					// entry "overwolf".
					foreach (string knownName in KnownGameSupportApps)
					{
						if (lowFriendlyName.Contains(knownName.ToLower()))
						{
							result = true;
							break;
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Log("GameSupport.IsGameSupportApp:Error: " + e.Message);
			}

			return result;
		}

		public GameSupport()
		{
			if (ReadList.GetList(filename, out List<string> appList))
			{
				KnownGameSupportApps = appList;
			}
			else
			{
				// if the list could not be read, set default items
				KnownGameSupportApps = new List<string>() { "overwolf" };
			}

		}

	}
}
