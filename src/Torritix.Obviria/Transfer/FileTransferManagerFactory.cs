using System;
using System.Collections.Generic;

namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// This class creates the file transfer manager that manages all file transfers.
	/// </summary>
	public class FileTransferManagerFactory
	{
		/// <summary>
		/// Using an id-object dictionary to support multiple entities.
		/// Each entity in a process will have a unique ID.
		/// </summary>
		private static readonly Dictionary<string, IFileTransferManager> _managers = new Dictionary<string, IFileTransferManager>();
		
		// Lock used to make GetTransferManager thread-safe
		private static object _lock = new object();

		/// <summary>
		/// Get the transfer manager for the given process. Create one if it hasn't already been created.
		/// </summary>
		/// <param name="appID">the unique identifier of an entity</param>
		/// <returns>the file transfer manager for that process</returns>
		public static IFileTransferManager GetTransferManager(string appID)
		{
			try
			{
				if (String.IsNullOrEmpty(appID))
				{
					throw new ArgumentNullException("Null or emtpy appId");
				}
				// Make this function thread-safe to prevent manager being created twice for the same id
				lock (_lock)
				{
					// One manager per appID for the life of the process. Entries are never
					// removed, so every call with the same ID returns the same instance.
					if (_managers.ContainsKey(appID))
					{
						return _managers[appID];
					}

					// The manager is built inside the lock, so other callers wait while it
					// initializes. If the constructor throws, nothing is stored and the next call
					// tries again.
					_managers.Add(appID, new FileTransferManager(appID));
					return _managers[appID];
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
