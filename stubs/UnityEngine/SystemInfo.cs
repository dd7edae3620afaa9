// Stands in for the Unity engine: values read from the machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string s_DeviceId;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null)
				{
					string seed = ReadMachineId() ?? (Environment.MachineName + "/" + Environment.UserName);
					using (SHA1 sha = SHA1.Create())
					{
						byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
						StringBuilder sb = new StringBuilder();
						foreach (byte b in hash)
						{
							sb.Append(b.ToString("x2"));
						}
						s_DeviceId = sb.ToString();
					}
				}
				return s_DeviceId;
			}
		}

		static string ReadMachineId()
		{
			foreach (string path in new string[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
			{
				try
				{
					if (File.Exists(path))
					{
						string id = File.ReadAllText(path).Trim();
						if (id.Length > 0)
						{
							return id;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return null;
		}

		public static string deviceModel { get { return "PC"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString() + (Environment.Is64BitOperatingSystem ? " 64bit" : ""); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return Environment.Is64BitProcess ? "64-bit processor" : "32-bit processor"; } }
		/// <summary>
		/// Always 0 in this stub, unlike Unity, which reports the processor frequency in MHz.
		/// </summary>
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(ReadTotalMemoryKb() / 1024); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }

		static long ReadTotalMemoryKb()
		{
			try
			{
				if (File.Exists("/proc/meminfo"))
				{
					foreach (string line in File.ReadAllLines("/proc/meminfo"))
					{
						if (line.StartsWith("MemTotal:"))
						{
							string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							return long.Parse(parts[1]);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}
}
