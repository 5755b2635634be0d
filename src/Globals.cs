using Microsoft.Lync.Model;
using Microsoft.Win32;
using System;
using System.Diagnostics;

using System.Reflection;
using System.IO;
using DR;
using DRRecording;
using System.Threading.Tasks;


namespace ZalroNo
{
	class Globals
	{
		static public bool firstRun = false;
		static public bool lcGood = false;
		// prevent things from stomping on registry since it belongs to policy
		static public bool usingPolicy = false;
		// Control and configure access
		static public LyncClient lc;
		public static string FolderBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
							@"\BOC Call Recorder\";

		public static RegistryKey MyRegKey = Registry.CurrentUser.CreateSubKey("Software" + @"\" +
							"Fabrikam Systems" + @"\" + "RALTAVIO Call Recorder");
		public static RegistryKey PolKey;
		static public bool settingPWGood = false;

		public static void checkReg()
		{
			// Case 1: No Registry Key For RALTAVIO Call Recorder. Set Default Keys
			// Allow admin specified defaults through Local Policy Editor
			// Check for policy
			try
			{
				// If the policy key or its AutoRecord value is missing, a null is dereferenced and
				// the catch leaves usingPolicy false and MyRegKey on the per-user key.
				PolKey = Registry.LocalMachine.OpenSubKey(@"Software\Policies\" +
								"Fabrikam Systems" + @"\" + "RALTAVIO Call Recorder");
				// Check if the key is there otherwise fall to catch
				String.IsNullOrEmpty(PolKey.GetValue("AutoRecord").ToString());
				usingPolicy = true;
				// The writable per-user key is swapped for the read-only policy key, so every
				// later GetKey reads admin values; usingPolicy keeps CheckKey and SetKey from
				// writing to it.
				MyRegKey = Registry.LocalMachine.OpenSubKey(@"Software\Policies\" +
								"Fabrikam Systems" + @"\" + "RALTAVIO Call Recorder");
			}
			catch { }
			// Check for default folder, if its not there, create it
			try
			{
				if (!Directory.Exists(Globals.FolderBase)) Directory.CreateDirectory(Globals.FolderBase);
			}
			catch { }

			// firstRun must be decided before the CheckKey calls below, because they fill in
			// AutoRecord. Under policy the CheckKey calls do nothing.
			try
			{
				// Check to see if all of the keys exist and if they don't create them
				if (String.IsNullOrEmpty(GetKey("AutoRecord"))) firstRun = true;
				CheckKey("AutoRecord", "0");
				CheckKey("Folder", FolderBase);
				CheckKey("InputDevice", "Savi");
				CheckKey("OutputDevice", "Savi");
				CheckKey("Minimized", "0");
				CheckKey("MinSpace", "5");
				CheckKey("RecAlerts", "1");
				CheckKey("AlwaysTop", "0");
				CheckKey("ShowMin", "1");
				CheckKey("SpeechToText", "0");
				CheckKey("SpeechKey", "Not Entered");
				CheckKey("SpeechLang", "en-us");
				CheckKey("SpeechUrl", "https://westus.stt.speech.microsoft.com/speech/recognition/conversation/cognitiveservices/v1");
				CheckKey("SettingsPassword", Dlib.base64Encode("B0CC0ns0l3"));
				CheckKey("LockSettings", "0");
			}
			catch
			{
			}
		}

		public static void ProcessOrphans()
		{
			MyRecorder recorder;
			

			// Check for IN Orphans
			try
			{
				// I was thinking about blocking subsequent calls before the current post processing routine completes
				// but it didn't seem to effect anything because the processing is being done with a TASK.  I decided
				// if that changed, some kind of semaphore object would have to be put in place to block it.
				if (Directory.GetFiles(GetKey("Folder"), "*IN.wav").Length > 0)
				{
					// One recorder is shared by every task started below. The speech settings are
					// copied onto it only when SpeechToText is "1".
					recorder = new MyRecorder();
					if (GetKey("SpeechToText") == "1")
					{
						recorder._sttPost = true;
						recorder.SubscriptionKey = GetKey("SpeechKey");
						recorder._recoLanguage = GetKey("SpeechLang");
						recorder.SpeechUrl = GetKey("SpeechUrl");
						recorder._outfolder = GetKey("Folder");
					}
					// Each IN file gets its own task, so these files may be processed concurrently
					// on the shared recorder.
					foreach (var oldfile in Directory.GetFiles(GetKey("Folder"), "*IN.wav"))
					{
						// Do a background process of anything in the folder
						Task.Factory.StartNew(() =>
						{
							Console.WriteLine("Post processing " + oldfile);
							// The recorder gets the base path, e.g. "C:\Rec\call7IN.wav" becomes
							// "C:\Rec\call7".
							recorder.ProcessFile(oldfile.Replace("IN.wav", ""));
						});
					}
				}

			}
			catch
			{
			}
			// Check for TTS Orphans
			try
			{
				if (Directory.GetFiles(GetKey("Folder"), "*TTS.wav").Length > 0)
				{
					recorder = new MyRecorder();
					if (GetKey("SpeechToText") == "1")
					{
						recorder._sttPost = true;
						recorder.SubscriptionKey = GetKey("SpeechKey");
						recorder._recoLanguage = GetKey("SpeechLang");
						recorder.SpeechUrl = GetKey("SpeechUrl");
						recorder._outfolder = GetKey("Folder");
					}
					// Unlike the IN files, all TTS files are handled one after another inside a
					// single task.
					Task.Factory.StartNew(() =>
					{
						foreach (var oldfile in Directory.GetFiles(GetKey("Folder"), "*TTS.wav"))

						{
							Console.WriteLine("Post processing " + oldfile);
							// The base path is passed, e.g. "C:\Rec\call7TTS.wav" becomes
							// "C:\Rec\call7".
							recorder.ProcessTTS(oldfile.Replace("TTS.wav", ""));
						}
					});
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Returns "" for a missing value or any error, never null, so callers can test with
		/// IsNullOrEmpty.
		/// </summary>
		public static string GetKey(string keyname)
		{
			string returnval = "";
			try
			{
				returnval = MyRegKey.GetValue(keyname).ToString();
			}
			catch (Exception ex)
			{
				returnval = "";
				StackTrace st = new StackTrace(ex, true);

				string err_msg = "BReg.GetKey: (" + keyname + ") An Error was trapped in Fabrikam Systems Operator Console." + "\r\n" +
						ex.Source.ToString() + "\r\n";
				err_msg += st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
				err_msg += "Line: " + st.GetFrame(0).GetFileLineNumber();
				err_msg += "Column: " + st.GetFrame(0).GetFileColumnNumber();
			}
			return (returnval);
		}

		public static void CheckKey(string keyname, string defaultkeyvalue)
		{
			// Under policy no default is written and policy values are left as set.
			if (usingPolicy) return;
			try
			{
				// An existing value is never overwritten; only missing names receive the default.
				if (MyRegKey.GetValue(keyname) == null)
				{
					// If it doesn't exist, create it with the key and value pair
					try { MyRegKey.SetValue(keyname, defaultkeyvalue); }
					catch (Exception ex)
					{
						StackTrace st = new StackTrace(ex, true);

						string err_msg = "BReg.CheckKey: An Error was trapped in Fabrikam Systems Operator Console." + "\r\n" +
								ex.Source.ToString() + "\r\n";
						err_msg += st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
						err_msg += "Line: " + st.GetFrame(0).GetFileLineNumber();
						err_msg += "Column: " + st.GetFrame(0).GetFileColumnNumber();
					}
				}
			}
			catch
			{
			}
		}

		public static void SetKey(string keyname, string keyvalue)
		{
			// Under policy a change is silently dropped.
			if (usingPolicy) return;
			try
			{
				MyRegKey.SetValue(keyname, keyvalue);
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);

				string err_msg = "BReg.SetKey: An Error was trapped in Fabrikam Systems Operator Console." + "\r\n" +
						ex.Source.ToString() + "\r\n";
				err_msg += st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
				err_msg += "Line: " + st.GetFrame(0).GetFileLineNumber();
				err_msg += "Column: " + st.GetFrame(0).GetFileColumnNumber();
			}
		}

		/// <summary>
		/// driveName must match DriveInfo.Name exactly, e.g. "C:\". Returns -1 when no ready drive
		/// matches.
		/// </summary>
		public static long GetTotalFreeSpace(string driveName)
		{
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.IsReady && drive.Name == driveName)
				{
					return drive.TotalFreeSpace;
				}
			}
			return -1;
		}
		// Check to see if we have files to process before shutting down
		public static int FiletoProcess()
		{
			// Stays 0 if the folder cannot be read. Only IN files count as waiting; TTS files are
			// not included.
			int res = 0;
			try
			{
				DriveInfo di = new DriveInfo(Globals.GetKey("Folder").Substring(0, 1));
				res = Directory.GetFiles(Globals.GetKey("Folder"), "*IN.wav").Length;
			}
			catch { }

			return res;
		}
	}
}
