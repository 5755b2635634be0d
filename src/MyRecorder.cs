using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Web.Script.Serialization;

namespace DRRecording
{
	/// <summary>
	/// Post-processing of a recorded call. One recorder is shared by concurrent tasks, so it keeps
	/// only settings in its fields, never the state of one file.
	/// </summary>
	public class MyRecorder
	{
		public bool _sttPost = false;
		public string SubscriptionKey = "";
		public string _recoLanguage = "en-us";
		public string _outfolder = "";
		public string SpeechUrl = "";

		/// <summary>
		/// basename is the recording's path less its suffix: "C:\Rec\call7" for "C:\Rec\call7IN.wav".
		/// Mixes the IN side and, when there is one, the OUT side into basename.mp3, and for speech
		/// to text into basename + "TTS.wav". The sides are deleted only when sox wrote every file.
		/// </summary>
		public void ProcessFile(string basename)
		{
			try
			{
				string sides = "\"" + basename + "IN.wav\"";
				if (File.Exists(basename + "OUT.wav")) { sides = "-m " + sides + " \"" + basename + "OUT.wav\""; }
				if (!Sox(sides + " \"" + basename + ".mp3\"")) { return; }
				if (_sttPost)
				{
					// 16 kHz, mono, 16-bit: what the speech service takes
					if (!Sox(sides + " -r 16000 -c 1 -b 16 \"" + basename + "TTS.wav\"")) { return; }
					ProcessTTS(basename);
				}
				File.Delete(basename + "IN.wav");
				File.Delete(basename + "OUT.wav");
			}
			catch (Exception ex)
			{
				Console.WriteLine("ProcessFile " + basename + ": " + ex.Message);
			}
		}

		/// <summary>
		/// Sends basename + "TTS.wav" to the speech service and writes the recognised text to
		/// basename + "TTS.txt" in the output folder. When the request fails the wav stays for the
		/// next start.
		/// </summary>
		public void ProcessTTS(string basename)
		{
			try
			{
				string wav = basename + "TTS.wav";
				WebRequest request = WebRequest.Create(SpeechUrl + "?language=" + _recoLanguage + "&format=simple");
				request.Method = "POST";
				request.Headers["Ocp-Apim-Subscription-Key"] = SubscriptionKey;
				request.ContentType = "audio/wav; codec=audio/pcm; samplerate=16000";
				byte[] audio = File.ReadAllBytes(wav);
				using (Stream body = request.GetRequestStream()) { body.Write(audio, 0, audio.Length); }
				string answer;
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					answer = reader.ReadToEnd();
				}
				object text;
				new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer).TryGetValue("DisplayText", out text);
				File.WriteAllText(Path.Combine(_outfolder, Path.GetFileName(basename) + "TTS.txt"), Convert.ToString(text));
				File.Delete(wav);
			}
			catch (Exception ex)
			{
				Console.WriteLine("ProcessTTS " + basename + ": " + ex.Message);
			}
		}

		// sox.exe on Windows, Debian's sox (with libsox-fmt-mp3) elsewhere
		static bool Sox(string arguments)
		{
			using (Process sox = Process.Start(new ProcessStartInfo("sox", arguments) { UseShellExecute = false, CreateNoWindow = true }))
			{
				sox.WaitForExit();
				return sox.ExitCode == 0;
			}
		}
	}
}
