namespace Torritix.Obviria.Transfer
{
	/// <summary>
	/// A transfer in progress: its status, and a way to stop it.
	/// </summary>
	public interface ITransferOperation
	{
		TransferOperationStatus TransferStatus { get; }

		void Cancel();
	}
}
