/*
 * Checks through WMI for a video controller named with "NVIDIA" and, only if one is found, reads
 * the global settings from the native NVIDIAConfig.dll during construction. Settings text, global
 * or for a single executable, is written to a text file in the current working directory. Only
 * when that file is new or its text differs is it rewritten and then sent to the cloud server
 * under the stored GUID on a background task. Unchanged settings are therefore neither saved again
 * nor sent again.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace Dorvirel
{
	internal class NVIDIASettings
	{
		bool bNvidiaInstalled = false;
		string guid = null;

		// -------------------------------------------------------------------------------

		[DllImport("NVIDIAConfig.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern int GetBaseConfig(StringBuilder buffer, int bufferSize);

		/// <summary>
		/// The app name goes out as a UTF-16 string, while the output buffer is filled as ANSI text
		/// under the import's CharSet.
		/// </summary>
		[DllImport("NVIDIAConfig.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern int GetEXEConfig([MarshalAs(UnmanagedType.LPWStr)] string appname, StringBuilder OutputBuffer, int buffsize);

		// -------------------------------------------------------------------------------

		public NVIDIASettings(string GUID)
		{
			// Set before GetNvidiaSettings runs, because the upload started from there reads guid.
			guid = GUID;
			bNvidiaInstalled = IsNvidiaInstalled();

			if (bNvidiaInstalled)
			{
				GetNvidiaSettings();
			}
		}

		public bool IsNvidiaInstalled()
		{
			bool bNvidia = false;

			string query = "SELECT * FROM Win32_VideoController";
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
			{
				foreach (ManagementObject obj in searcher.Get())
				{
					string name = obj["Name"] as string;
					// The match is case-sensitive, and the loop does not stop at the first hit, so
					// each matching controller logs "NVIDIA Found".
					if (!string.IsNullOrEmpty(name) && name.Contains("NVIDIA"))
					{
						Logger.Log("NVIDIA Found");
						bNvidia = true;
					}
				}
			}

			return bNvidia;
		}

		public bool GetNvidiaSettings(string appname=null)
		{
			if (bNvidiaInstalled == false)
				return false;

			try 
			{
				// get base config if no appname is given
				if (appname==null)
				{
					// The buffer holds up to 100000 characters; any positive result from the
					// native call counts as success, and zero or a negative value returns false
					// without saving.
					int size = 100000;
					StringBuilder sb = new StringBuilder(size);

					Logger.Log("Getting Base Config");
					int result = GetBaseConfig(sb, sb.Capacity);
					Logger.Log("Base Config: " + result.ToString());
					if (result > 0)
					{
						string settings = sb.ToString();
						Logger.Log("Saving Config ");
						SaveNVidiaConfig(null, settings);
						Logger.Log("Config saved ");

						return true;
					}

					return false;
				}
				else
				{
					int size = 100000;
					StringBuilder sb = new StringBuilder(size);

					// The name is lowercased and given ".exe" for the lookup, yet the saved file
					// keeps the caller's casing: "Game" queries "game.exe" and writes "Game.txt".
					int result = GetEXEConfig(appname.ToLower() + ".exe", sb, sb.Capacity);
					if (result > 0)
					{
						string settings = sb.ToString();
						SaveNVidiaConfig(appname, settings);
						return true;
					}
				}
			}
			catch (Exception e)
			{
				Logger.Log("GetNvidiaSettings: " + e.Message);
			}

			return false;
		}

		private bool SaveNVidiaConfig(string appname, string config)
		{
			bool success = false;

			try
			{
				// Get the current working directory
				string currentDirectory = Directory.GetCurrentDirectory();
				if (currentDirectory == null)
					return false;

				// where and what name is the config file going to be
				string fullpath;
				if (appname == null)
					fullpath = currentDirectory + "\\NvidiaBaseConfig.txt";
				else
					fullpath = currentDirectory + "\\" + appname + ".txt";

				// if file exists and content is unchanged, stop; otherwise delete existing file
				if (File.Exists(fullpath))
				{
					string content = File.ReadAllText(fullpath);
					// Unchanged content returns false, so GetNvidiaSettings still reports true
					// while nothing is rewritten or uploaded.
					if (content == config)
					{
						return false;
					}
					else
						File.Delete(fullpath);
				}

				// save now
				File.WriteAllText(fullpath, config);
				Logger.Log(fullpath + " saved");
				success = true;

				// Send this to the cloud
				_ = Task.Run(() => SendConfigToCloud(appname, config));
				// The task is not awaited, so success is already true and the method returns
				// before the upload finishes or fails.
				Logger.Log("SendConfigToCloud initiated.");

			}
			catch (Exception e)
			{
				Logger.Log("SaveConfig: " + e.Message);
			}

			return success;
		}

		/// <summary>
		/// Has no await, so it runs synchronously on the thread Task.Run gives it; exceptions from
		/// the request are logged here and never reach the caller.
		/// </summary>
		public async Task SendConfigToCloud(string appname, string config)
		{
			string request = "NVIDIAConfig";
			try
			{
				CloudServer.SendGenericRequest(guid, request, config, false);
			}
			catch (Exception e)
			{
				Logger.Log("SendGenericRequest Error: " + e.Message);
			}
		}
	}
}
