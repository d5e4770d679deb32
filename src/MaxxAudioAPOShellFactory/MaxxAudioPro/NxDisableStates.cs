/*
 * Each member is a distinct power of two, so several disable states combine with bitwise OR.
 */
using System;

namespace MaxxAudioPro
{
	[System.Flags]
	public enum NxDisableStates
	{
		eNxDeviceIsDefault = 0x0001,
		eNxDeviceDisabled = 0x0002,
		eNxDeviceIsNotDefault = 0x0004,
		eNxLastDeviceNotAvailable = 0x0008,
		eNxNewDeviceIsAdded = 0x0010
	}
}
