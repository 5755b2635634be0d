// Stand-in for the few CSCore members that Settings calls (CSCore is not served by NuGet).
// The list of audio endpoints is handed on to NAudio.Wasapi; where there is no Windows audio
// (no COM), NAudio throws and Settings catches it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CSCore.CoreAudioAPI
{
	public enum DataFlow { Render = 0, Capture = 1 }

	public enum DeviceState { Active = 1 }

	public class MMDevice
	{
		public string FriendlyName { get; set; }
	}

	public class MMDeviceEnumerator
	{
		public IEnumerable<MMDevice> EnumAudioEndpoints(DataFlow dataFlow, DeviceState stateMask)
		{
			using (var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator())
			{
				return enumerator.EnumerateAudioEndPoints((NAudio.CoreAudioApi.DataFlow)dataFlow,
						(NAudio.CoreAudioApi.DeviceState)stateMask)
					.Select(device => { using (device) return new MMDevice { FriendlyName = device.FriendlyName }; }).ToList();
			}
		}
	}
}

namespace CSCore.SoundIn
{
	// Settings only constructs and disposes it around the device listing.
	public class WasapiCapture : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
