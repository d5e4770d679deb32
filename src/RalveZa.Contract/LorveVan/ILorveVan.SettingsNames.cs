namespace RalveZa.Contract.LorveVan
{
    public partial interface ILorveVan
    {
        /// <summary>
        /// Name of the GUI suggestions settings: the switch "ILorveVan.Suggestions" and the elements under it
        /// </summary>
        static class Suggestions
        {
        }

        /// <summary>
        /// Name of the GUI sticky banners settings: the switch "ILorveVan.StickyBanners" and the elements under it
        /// </summary>
        static class StickyBanners
        {
        }
    }
}
