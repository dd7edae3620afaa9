/*
 * Static DeviceInfo properties lazily create one DeviceInfo_Unity behind the iDeviceInfo interface
 * and forward to it. DeviceInfo_Unity builds each string on first read from Environment.OSVersion
 * or Unity's SystemInfo. It caches each result in static fields that all instances share.
 */
using UnityEngine;
using System;

namespace Castle.Utilities.Device
{
	public class DeviceInfo
	{
		static iDeviceInfo _info;

		protected DeviceInfo()
		{
		}

		static iDeviceInfo info {
			get {
				if ( _info == null ) {
					_info = new DeviceInfo_Unity();
				}
				return _info;
			}
		}

		public static string Platform {
			get {
				return info.Platform;
			}
		}

		public static string HardwareDescription {
			get {
				return info.HardwareDescription;
			}
		}
	}

	public class DeviceInfo_Unity : iDeviceInfo
	{
		static string _Platform = string.Empty;
		static string _HardwareDescription = string.Empty;

		public DeviceInfo_Unity(){
		}

		public string Platform {
			get {
				// An empty cache means the value is not yet computed, so an empty OS string would
				// be rebuilt on every read.
				if ( _Platform == string.Empty ) {
					OperatingSystem os = Environment.OSVersion;
					_Platform = os.VersionString;
				}
				return _Platform;
			}
		}

		public string HardwareDescription {
			get {
				if ( _HardwareDescription == string.Empty ) {
					_HardwareDescription = string.Format(	
							"{0};{1};{2} MB;{3};{4};{5} cores;{6} MHz;{7}",
							SystemInfo.deviceType,
							SystemInfo.deviceModel,
							SystemInfo.systemMemorySize,
							SystemInfo.graphicsDeviceName,
							SystemInfo.processorType,
							SystemInfo.processorCount,
							SystemInfo.processorFrequency,
							SystemInfo.deviceUniqueIdentifier	
						);
				}
				return _HardwareDescription;
			}
		}
	}
}
