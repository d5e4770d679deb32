/*
 * Delegate types for the plugin's learning interop. The two StdCall callback types are passed to
 * the native learning library, which calls them and gives names as raw IntPtr values. The handler
 * types give managed code a string name or a created profile.
 */
using System;
using System.Runtime.InteropServices;
using Torritix.Obviria.Logger;
using RalveZa.Contract.AppPerformance;
using RalveZa.Plugin.AppPerformance.DynamicLearning;
using RalveZa.Plugin.AppPerformance.ProfileManagement;
using RalveZa.Plugin.AppPerformance.Utility;

namespace RalveZa.Plugin.AppPerformance
{
    // This delegate is called when learning status is changed
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LearningStatusChangedCallback(IntPtr name, LearningAppStatus previousStatus, LearningAppStatus currentStatus);

    /// <summary>
    /// Same parameters as LearningStatusChangedCallback, except that the name is a string rather
    /// than an IntPtr.
    /// </summary>
    public delegate void LearningStatusChangedHandler(string name, LearningAppStatus previousStatus, LearningAppStatus currentStatus);

    // This delegate is called when learning is completed
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int LearningCompletedCallback(IntPtr name, IntPtr marshalMLParam);

    public delegate bool ProfileCreatedHandler(Profile profile, ProfileMetadata profileMetadata);
}
