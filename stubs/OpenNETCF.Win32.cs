// Stand-in for OpenNETCF.Win32, the device's registry wrapper. It hands on to Microsoft.Win32's
// registry, which Mono keeps in files.
using System;

namespace OpenNETCF.Win32
{
	public sealed class Registry
	{
		public static readonly RegistryKey CurrentUser = new RegistryKey(Microsoft.Win32.Registry.CurrentUser);
		public static readonly RegistryKey LocalMachine = new RegistryKey(Microsoft.Win32.Registry.LocalMachine);
	}

	public class RegistryKey : IDisposable
	{
		private Microsoft.Win32.RegistryKey key;

		internal RegistryKey(Microsoft.Win32.RegistryKey key)
		{
			this.key = key;
		}

		public RegistryKey CreateSubKey(string subkey)
		{
			return new RegistryKey(key.CreateSubKey(subkey));
		}

		public int ValueCount
		{
			get { return key.ValueCount; }
		}

		public object GetValue(string name)
		{
			return key.GetValue(name);
		}

		public void SetValue(string name, object value)
		{
			key.SetValue(name, value);
		}

		public void Close()
		{
			key.Close();
		}

		public void Dispose()
		{
			key.Dispose();
		}
	}
}
