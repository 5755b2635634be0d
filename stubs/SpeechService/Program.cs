// Stand-in for the cloud speech-to-text service, which cannot be had here. It answers the REST
// recognition call that MyRecorder.ProcessTTS makes: POST of a 16 kHz mono WAV with the header
// Ocp-Apim-Subscription-Key, answered with {"RecognitionStatus":...,"DisplayText":...}.
// Recognition is real, by Debian's pocketsphinx_continuous with the en-us model of the package
// pocketsphinx-en-us, whatever language the call asks for.
// Usage: SpeechService <prefix, e.g. http://127.0.0.1:5080/> <subscription key>
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace SpeechService
{
	public class Program
	{
		public static void Main(string[] args)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(args[0]);
			listener.Start();
			Console.WriteLine("Speech service on " + args[0]);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Answer(context, args[1]);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		static void Answer(HttpListenerContext context, string key)
		{
			if (context.Request.Headers["Ocp-Apim-Subscription-Key"] != key)
			{
				context.Response.StatusCode = 401;
				return;
			}
			string wav = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
			string text;
			try
			{
				using (FileStream file = File.Create(wav)) { context.Request.InputStream.CopyTo(file); }
				text = Recognise(wav);
			}
			finally
			{
				File.Delete(wav);
			}
			byte[] body = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(new Dictionary<string, string>
			{
				{ "RecognitionStatus", text == "" ? "NoMatch" : "Success" },
				{ "DisplayText", text }
			}));
			context.Response.ContentType = "application/json; charset=utf-8";
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		// pocketsphinx_continuous prints one line for each utterance that it hears
		static string Recognise(string wav)
		{
			ProcessStartInfo start = new ProcessStartInfo("pocketsphinx_continuous", "-infile \"" + wav + "\" -logfn /dev/null")
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			using (Process recogniser = Process.Start(start))
			{
				string[] lines = recogniser.StandardOutput.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				recogniser.WaitForExit();
				return string.Join(" ", lines).Trim();
			}
		}
	}
}
