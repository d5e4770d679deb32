namespace Torritix.Obviria.FrameworkCore.IO
{
    /// <summary>
    ///     The character that separates the parts of a <see cref="Path{TSeparator}" />.
    /// </summary>
    public interface IPathSeparator
    {

        char Separator { get; }

    }

}
