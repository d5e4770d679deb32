using System.Text;


namespace Torritix.Obviria.Logger.Appender
{
    public abstract class FileAppender : LogAppender
    {

        readonly log4net.Appender.FileAppender _Appender;

        internal FileAppender(log4net.Appender.FileAppender appender) : base(appender)
        {

            _Appender = appender;

        }

        public string File
        {

            get => _Appender.File;
            set => _Appender.File = value;

        }

        public Encoding Encoding
        {

            get => _Appender.Encoding;
            set => _Appender.Encoding = value;

        }

        public LockingModelBase LockingModel { get; set; }

        internal override void OnLoad()
        {

            if (LockingModel != null)
                _Appender.LockingModel = LockingModel.BaseLockingModel;

            base.OnLoad();

        }

        public abstract class LockingModelBase
        {

            internal LockingModelBase() { }

            internal abstract log4net.Appender.FileAppender.LockingModelBase BaseLockingModel { get; }

        }

        /// <summary>
        ///     Opens the file for each write, so that several processes can share it.
        /// </summary>
        public sealed class InterProcessLock : LockingModelBase
        {

            internal override log4net.Appender.FileAppender.LockingModelBase BaseLockingModel => new log4net.Appender.FileAppender.MinimalLock();

        }

    }

}
