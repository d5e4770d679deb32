using System;
using System.Linq;


namespace Torritix.Obviria.FrameworkCore.IO
{
    /// <summary>
    ///     A path whose parts are separated by the character of <typeparamref name="TSeparator" />.
    /// </summary>
    public struct Path<TSeparator> where TSeparator : struct, IPathSeparator
    {

        static readonly char _Separator = default(TSeparator).Separator;

        readonly string _Value;

        public Path(string value)
        {

            _Value = value ?? string.Empty;

        }

        internal string[] Parts => (_Value ?? string.Empty).Split(new[] {_Separator}, StringSplitOptions.RemoveEmptyEntries);

        public Path<TSeparator> TrimEnd()
        {

            return new Path<TSeparator>((_Value ?? string.Empty).TrimEnd(_Separator));

        }

        public Path<TSeparator> Subpath(int startIndex)
        {

            return new Path<TSeparator>(string.Join(_Separator.ToString(), Parts.Skip(startIndex)));

        }

        public override string ToString()
        {

            return _Value ?? string.Empty;

        }

        public static explicit operator string(Path<TSeparator> path)
        {

            return path.ToString();

        }

    }

}
