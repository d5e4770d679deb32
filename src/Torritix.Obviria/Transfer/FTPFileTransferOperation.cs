using System;
using System.Net;
using System.Threading.Tasks;
using System.IO;

namespace Torritix.Obviria.Transfer
{
    class FTPFileTransferOperation : WebRequestFileTransferOperation
    {
        private FtpWebRequest reqFileSize;
        private const int DEFAULT_READWRITE_TIMEOUT = 30 * 1000; // in milliseconds
        private const string CONNECTION_GROUP_FORMAT = "{0}.{1}";
        private string _connectionGroup;

        public FTPFileTransferOperation(Uri remoteUri, string localPathName, string appID)
            : base(remoteUri, localPathName, appID)
        {
            if (remoteUri.Scheme != Uri.UriSchemeFtp)
            {
                throw new ArgumentException("Invalid uri parameter! FTP-FTO-01");
            }

            _connectionGroup = string.Format(CONNECTION_GROUP_FORMAT, Literals.ASIMOV_LITERAL, appID);
        }

        public override void Cancel()
        {
            base.Cancel();
            if(reqFileSize != null)
            {
                reqFileSize.Abort();
            }
        }

        protected override WebRequest CreateRequest()
        {
            var request = base.CreateRequest();
            var ftpRequest = request as FtpWebRequest;
            if (ftpRequest != null)
            {
                ftpRequest.ConnectionGroupName = _connectionGroup;
                ftpRequest.KeepAlive = true;
                return request;
            }
            return null;
        }

        protected async override Task<Stream> OpenResponseStreamAsync()
        {
            if (Proxy == null)
            {
                // FTP proxy does not support FTP "SIZE" command
                long totalSizeToDownload = await getFileSizeAsync().ConfigureAwait(false);
                TotalBytesToTransfer = totalSizeToDownload;
                if (TotalBytesToTransfer < 0)
                {
                    TransferStatus = TransferOperationStatus.Failed;
                    return null; //!! Signals error
                }
            }
            var ftpRequest = _request as FtpWebRequest;
            if (ftpRequest != null)
            {
                _request.Method = WebRequestMethods.Ftp.DownloadFile;

                // increase the timeout to 30s to dowload large files
                ftpRequest.ReadWriteTimeout = DEFAULT_READWRITE_TIMEOUT;

                // Resume download (or start from the begining if starts with 0)
                ftpRequest.ContentOffset = BytesTransferred;
            }
            else
            {
                //this branch shouldn't happen since the op already checked the uri
                TransferStatus = TransferOperationStatus.Failed;
                return null; //!! Signals error
            }

            var response = (await ftpRequest.GetResponseAsync().ConfigureAwait(false)) as FtpWebResponse;
            if (response == null)
            {
                //this branch shouldn't happen since the op already checked the uri
                TransferStatus = TransferOperationStatus.Failed;
                return null; //!! Signals error
            }

            // this is simple workaround because we cannot use FTP SIZE command when we are behind a proxy.
            // It will be correct unless the file size exactly same to the value we are using it.
            // in that case, it will looks like this operation fails. (See "CompleteOperation")
            if (Proxy != null)
            {
                TotalBytesToTransfer = response.ContentLength;
            }

            return response.GetResponseStream();
        }

        /// <summary>
        /// this function will return the file size of the target file.
        /// Please note "SIZE" command is not FTP defined command so some servers are not supporting this command.
        /// </summary>
        /// <returns>file size if the server supports "SIZE" FTP command, -1 if not supported.</returns>
        private async Task<long> getFileSizeAsync()
        {
            // Hack: this Ftp request instance is needed to handle a operation cancellation
            reqFileSize = CreateRequest() as FtpWebRequest;

            if (reqFileSize == null)
            {
                // this branch can't be executed since RemoteUri already has hardcode check for FTP at earlier stage.
                return -1;
            }

            reqFileSize.Method = WebRequestMethods.Ftp.GetFileSize;

            WebResponse response = await reqFileSize.GetResponseAsync().ConfigureAwait(false);
            long fileSize = response.ContentLength;
            response.Close();

            return fileSize;
        }
    }
}
