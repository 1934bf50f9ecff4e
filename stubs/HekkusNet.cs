// Stand-in for HekkusNet, the Pocket PC sound library (a device). There is no audio device here:
// sounds load from their files as they would on the device, and playing them is silent.
using System;
using System.IO;

namespace HekkusNet
{
	public class HekkusSound : IDisposable
	{
		public void Open(int frequency, int channels, int voices, bool enabled)
		{
		}

		public void PlaySfx(HekkusSoundFX sound)
		{
		}

		public void Dispose()
		{
		}
	}

	public class HekkusSoundFX : IDisposable
	{
		private byte[] data;

		/// <summary>
		/// Reads the whole file; a missing file throws as the device's loader would.
		/// </summary>
		public void LoadFile(string path)
		{
			data = File.ReadAllBytes(path);
		}

		public void Dispose()
		{
			data = null;
		}
	}
}
