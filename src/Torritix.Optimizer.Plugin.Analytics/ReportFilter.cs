/*
 * Flag bits for report categories; combined with OR, all seven make 0x7F.
 */
using System;

namespace RalveZa.Plugin.Analytics
{
	[Flags]
	public enum ReportFilter
	{
		Battery	= 0x0001,
		Thermal	= 0x0002,
		Fan			= 0x0004,
		Processor	= 0x0008,
		Memory		= 0x0010,
		Network	= 0x0020,
		Storage	= 0x0040
	}
}
