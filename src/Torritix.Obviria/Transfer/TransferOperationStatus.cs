namespace Torritix.Obviria.Transfer
{
	public enum TransferOperationStatus
	{
		New,
		Waiting,
		Transferring,
		Completed,
		Canceled,
		Failed,
		Success,
		Error,
		OffNetwork
	}
}
