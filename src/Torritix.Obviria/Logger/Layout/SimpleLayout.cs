using log4net.Layout;


namespace Torritix.Obviria.Logger.Layout
{
    public sealed class SimpleLayout : LogLayout
    {

        readonly log4net.Layout.SimpleLayout _Layout = new log4net.Layout.SimpleLayout();

        internal override ILayout BaseLayout => _Layout;

    }

}
