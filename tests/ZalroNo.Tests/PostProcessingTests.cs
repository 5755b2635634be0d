using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZalroNo;

namespace ZalroNo.Tests
{
	// Starts the speech stand-in once, on a free loopback port
	public class SpeechServiceFixture
	{
		public const string Key = "test-key";
		public readonly string Url;

		public SpeechServiceFixture()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			// Main loops forever, so it runs on a background thread that does not keep the test
			// process alive.
			new Thread(() => SpeechService.Program.Main(new[] { Url, Key })) { IsBackground = true }.Start();
		}
	}

	public class PostProcessingTests : IClassFixture<SpeechServiceFixture>, IDisposable
	{
		readonly SpeechServiceFixture service;
		readonly string folder = Path.Combine(Path.GetTempPath(), "zalrono-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;

		public PostProcessingTests(SpeechServiceFixture service)
		{
			this.service = service;
			Directory.CreateDirectory(folder);
			// Each test starts from an emptied key, so checkReg writes defaults and no value
			// carries over from an earlier test.
			SettingsStoreTests.EmptyUserKey();
			Globals.checkReg();
			Globals.SetKey("Folder", folder);
			Globals.SetKey("SpeechKey", SpeechServiceFixture.Key);
			Globals.SetKey("SpeechLang", "en-us");
			Globals.SetKey("SpeechUrl", service.Url);
			// the two sides of a call
			Speak("callIN.wav", "The weather today is sunny and warm");
			Speak("callOUT.wav", "Please call me back tomorrow morning");
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		void Speak(string name, string sentence)
		{
			using (Process espeak = Process.Start(new ProcessStartInfo("espeak-ng", "-w \"" + folder + name + "\" \"" + sentence + "\"") { UseShellExecute = false }))
			{
				espeak.WaitForExit();
			}
		}

		// ProcessOrphans only starts tasks: wait, bounded, until the file is gone
		void WaitUntilGone(string name)
		{
			for (int i = 0; i < 600 && File.Exists(folder + name); i++) { Thread.Sleep(200); }
			Assert.False(File.Exists(folder + name));
		}

		void ProcessAndWait()
		{
			// With both callIN.wav and callOUT.wav present the count is one: the two sides are one
			// call.
			Assert.Equal(1, Globals.FiletoProcess());
			Globals.ProcessOrphans();
			WaitUntilGone("callIN.wav");
			Assert.False(File.Exists(folder + "callOUT.wav"));
			// MP3 data begins with an ID3 tag or a frame sync
			byte[] mp3 = File.ReadAllBytes(folder + "call.mp3");
			// The mask 0xE0 checks the eleven set sync bits: all eight of the first byte and the
			// top three of the second.
			Assert.True((mp3[0] == 'I' && mp3[1] == 'D' && mp3[2] == '3') || (mp3[0] == 0xFF && (mp3[1] & 0xE0) == 0xE0));
		}

		[Fact]
		public void RecordingBecomesMp3AndTranscript()
		{
			Globals.SetKey("SpeechToText", "1");
			ProcessAndWait();
			Assert.Matches("[a-z]+", File.ReadAllText(folder + "callTTS.txt"));
			Assert.False(File.Exists(folder + "callTTS.wav"));
		}

		[Fact]
		public void WithoutSpeechToTextOnlyTheMp3IsMade()
		{
			Globals.SetKey("SpeechToText", "0");
			ProcessAndWait();
			Assert.False(File.Exists(folder + "callTTS.wav"));
			Assert.False(File.Exists(folder + "callTTS.txt"));
		}

		[Fact]
		public void WrongSpeechKeyIsRefusedAndTheAudioKept()
		{
			Globals.SetKey("SpeechToText", "1");
			Globals.SetKey("SpeechKey", "wrong-key");
			ProcessAndWait();
			Assert.True(File.Exists(folder + "callTTS.wav"));
			Assert.False(File.Exists(folder + "callTTS.txt"));

			// the next start sends the kept audio again
			Globals.SetKey("SpeechKey", SpeechServiceFixture.Key);
			Globals.ProcessOrphans();
			WaitUntilGone("callTTS.wav");
			Assert.Matches("[a-z]+", File.ReadAllText(folder + "callTTS.txt"));
		}
	}
}
