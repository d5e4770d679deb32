/*
 * Opens a download from a file URI. The constructor accepts only the file scheme, and the stream
 * opener switches the shared request to the file download method, awaits the response, stores its
 * length as the transfer total and returns the response stream, or sets Failed and returns null.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Net;

namespace Torritix.Obviria.Transfer
{
    class SMBFileTransferOperation : WebRequestFileTransferOperation
    {
        public SMBFileTransferOperation(Uri remoteUri, string localPathName, string appID)
            : base(remoteUri, localPathName, appID)
        {
            // Uri.Scheme is held in lower case, so a file URI matches here, while http or ftp URIs
            // throw after the base constructor has already run.
            if (remoteUri.Scheme != Uri.UriSchemeFile)
            {
                throw new ArgumentException("Invalid uri parameter! SMB-FTO-01");
            }
        }

        protected async override Task<Stream> OpenResponseStreamAsync()
        {
            // The as-cast yields null for any other request type, which sends control to the
            // Failed branch.
            var fileRequest = _request as FileWebRequest;
            if (fileRequest != null)
            {
                _request.Method = WebRequestMethods.File.DownloadFile;
            }
            else
            {
                TransferStatus = TransferOperationStatus.Failed;
                return null; //!! Signals error
            }

            var response = await fileRequest.GetResponseAsync().ConfigureAwait(false);
            if (response == null)
            {
                //this branch shouldn't happen since the op already checked the uri
                TransferStatus = TransferOperationStatus.Failed;
                return null; //!! Signals error
            }
            // For a file response this is the source file's length, so a 2048-byte file sets a
            // total of 2048.
            TotalBytesToTransfer = response.ContentLength;
            return response.GetResponseStream();
        }
    }
}
