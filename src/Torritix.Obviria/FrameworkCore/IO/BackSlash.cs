namespace Torritix.Obviria.FrameworkCore.IO
{
    public struct BackSlash : IPathSeparator
    {

        public char Separator => '\\';

    }

}
