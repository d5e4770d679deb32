namespace Torritix.Pla.P1.Common.Dto
{
    public enum TransactionCodes
    {
        ServiceTemporarilyShutdown = 1001,
        ServiceDisabled = 1002
    }
}
