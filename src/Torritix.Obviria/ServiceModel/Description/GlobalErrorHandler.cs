using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using Torritix.Obviria.Logger;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Logs every error a service operation throws; the fault sent back is WCF's own.
    /// </summary>
    internal sealed class GlobalErrorHandler : IErrorHandler
    {

        static readonly ILog _Logger = LogManager.GetLogger(typeof(GlobalErrorHandler));

        public bool HandleError(Exception error)
        {

            _Logger.Error("Service operation failed", error);

            return true;

        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {

        }

    }

}
