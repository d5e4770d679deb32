namespace RalveZa.Communication
{
    using System;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Configuration class for private communication channel.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Gets the Guid used to create NamedPipe communication channel.
        /// </summary>
        public static Guid NamedPipeTriggerName => new Guid("1CD21478-36A3-442E-9342-84F292CD7F72");

        /// <summary>
        /// Gets the service name.
        /// </summary>
        public static string ServiceName => "RalveZa";

        /// <summary>
        /// Gets timeout to wait for the service to start.
        /// </summary>
        public static TimeSpan TriggerTimeout => TimeSpan.FromSeconds(30);

        /// <summary>
        /// Gets binding used for communication.
        /// </summary>
        public static Binding Binding =>
            new Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe.ValidatedNamedPipeBinding()
            {
                TransferMode = System.ServiceModel.TransferMode.Streamed,
                MaxReceivedMessageSize = int.MaxValue,
                OpenTimeout = TimeSpan.FromSeconds(10),
                SendTimeout = TimeSpan.FromSeconds(70),
                ReceiveTimeout = TimeSpan.FromSeconds(70),
                CloseTimeout = TimeSpan.FromSeconds(10),
            };

        /// <summary>
        /// Gets the default endpoint address.
        /// </summary>
        /// <param name="data">Data used for endpoint address generation.</param>
        /// <returns>Endpoint address.</returns>
        public static Uri GetEndpointAddress(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Unboxing throws InvalidCastException unless data holds a boxed Guid; the null check
            // above makes a null argument raise ArgumentNullException instead of the
            // NullReferenceException that unboxing null would give.
            return GetEndpointAddress((Guid)data);
        }

        /// <summary>
        /// Gets the default endpoint address.
        /// </summary>
        /// <param name="guid">Guid used for endpoint address generation.</param>
        /// <returns>Endpoint address.</returns>
        public static Uri GetEndpointAddress(Guid guid)
        {
            // Each read of Binding builds a new binding only to take its scheme. Format "D" gives
            // 32 lowercase hex digits in hyphenated groups without braces, so the path is 36
            // characters.
            return new UriBuilder(Configuration.Binding.Scheme, "localhost") { Path = guid.ToString("D") }.Uri;
        }
    }
}
