using log4net.Layout;


namespace Torritix.Obviria.Logger.Layout
{
    public abstract class LogLayout
    {

        internal LogLayout() { }

        internal abstract ILayout BaseLayout { get; }

    }

}
