namespace Torritix.Obviria.FrameworkCore.IO
{
    public struct Dot : IPathSeparator
    {

        public char Separator => '.';

    }

}
