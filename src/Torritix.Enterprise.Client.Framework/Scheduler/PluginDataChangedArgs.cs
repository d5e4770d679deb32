/*
 * Translates scheduler change-source values between the core and plugin enum types through a
 * generic converter, and wraps core data-changed arguments so that plugin handlers see only the
 * plugin enum.
 */
using System;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
	internal static class ChangeSourceEx
	{
		public static PluginChangeSource Translate(this ChangeSource value)
		{
			return EnumConverter<ChangeSource, PluginChangeSource>.Translate(value);
		}

		public static ChangeSource Translate(this PluginChangeSource value)
		{
			return EnumConverter<ChangeSource, PluginChangeSource>.Translate(value);
		}
	}

	public sealed class PluginDataChangedEventArgs : EventArgs
	{
		private readonly DataChangedEventArgs _Args;

		/// <summary>
		/// Translates the wrapped value on every read, so nothing is cached when the instance is
		/// created.
		/// </summary>
		public PluginChangeSource ChangeSource => _Args.ChangeSource.Translate();

		internal PluginDataChangedEventArgs(DataChangedEventArgs args)
		{
			_Args = args;
		}
	}
}
