namespace Torritix.Pla.P1.MessageClient
{
    public class MessageClientConfiguration
    {
        public string ApiKey { get; set; }

        public string SecretKey { get; set; }

        /// <summary>
        /// Web request timeout in seconds.
        /// </summary>
        public int Timeout { get; set; }

        public string WebSvcEndPoint { get; set; }

        public string FolderPath { get; set; }

        public string ApplicationVersion { get; set; }

        public ProxySettings UserProxy { get; set; }

        /// <summary>
        /// True when the key, secret, service endpoint and folder are given and the timeout is positive.
        /// </summary>
        public bool IsValidConfiguration
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ApiKey)
                    && !string.IsNullOrWhiteSpace(SecretKey)
                    && !string.IsNullOrWhiteSpace(WebSvcEndPoint)
                    && !string.IsNullOrWhiteSpace(FolderPath)
                    && Timeout > 0;
            }
        }
    }
}
