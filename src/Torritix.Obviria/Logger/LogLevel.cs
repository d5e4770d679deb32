/*
 * Wraps a log4net Level and exposes its value and name, the standard levels as shared instances,
 * and equality, hashing and ordering taken from the wrapped level.
 */
using System;


namespace Torritix.Obviria.Logger
{

    public sealed class LogLevel : IComparable
    {

        readonly log4net.Core.Level _Level;

        internal log4net.Core.Level BaseLevel => _Level;

        public int Value => _Level.Value;
        public string Name => _Level.Name;

        public static readonly LogLevel Off = new LogLevel(log4net.Core.Level.Off);
        public static readonly LogLevel Fatal = new LogLevel(log4net.Core.Level.Fatal);
        public static readonly LogLevel Error = new LogLevel(log4net.Core.Level.Error);
        public static readonly LogLevel Warn = new LogLevel(log4net.Core.Level.Warn);
        public static readonly LogLevel Info = new LogLevel(log4net.Core.Level.Info);
        public static readonly LogLevel Debug = new LogLevel(log4net.Core.Level.Debug);
        public static readonly LogLevel All = new LogLevel(log4net.Core.Level.All);

        /// <summary>
        /// Creates a custom level, which sorts against the standard ones by its Value.
        /// </summary>
        public LogLevel(int level, string levelName)
        {

            _Level = new log4net.Core.Level(level, levelName);

        }

        internal LogLevel(log4net.Core.Level level)
        {

            // Null is refused, so every LogLevel holds a level, and a wrapper read from a null
            // log4net level fails here.
            if (level == null)
                throw new NullReferenceException(nameof(level));

            _Level = level;

        }

        public override bool Equals(object obj)
        {

            var logLevel = obj as LogLevel;

            // Equality comes from the wrapped level, so separate wrappers, such as the new ones
            // each filter getter builds, still compare equal.
            return logLevel != null && _Level.Equals(logLevel._Level);

        }

        public override int GetHashCode()
        {

            return _Level.GetHashCode();

        }

        public int CompareTo(object obj)
        {

            var logLevel = obj as LogLevel;

            // Null or any other type throws instead of being sorted.
            if (logLevel == null)
                throw new ArgumentException("Object is expected to be of type LogLevel");

            return _Level.CompareTo(logLevel._Level);

        }

        public override string ToString()
        {

            return _Level.ToString();

        }

    }

}
