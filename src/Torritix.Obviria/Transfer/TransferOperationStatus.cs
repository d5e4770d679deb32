namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// The state of a transfer operation, as 038 reports it and 002 waits for it.
	/// </summary>
	public enum TransferOperationStatus
	{
		New,
		Waiting,
		Transferring,
		Success,
		Canceled,
		Failed,
		Error,
		OffNetwork
	}
}
