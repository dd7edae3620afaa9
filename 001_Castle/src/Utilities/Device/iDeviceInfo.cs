/*
 * Read-only device description: the platform name and hardware details as strings.
 */
using System;

namespace Castle.Utilities.Device {
	public interface iDeviceInfo {
		String Platform { get; }
		String HardwareDescription { get; }
	}
}
