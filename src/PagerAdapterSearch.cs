using AndroidX.Fragment.App;

namespace KinoStats
{
    /// <summary>
    /// Pages of the search section; the draw search and per-frequency tabs have no page of their
    /// own, so they show an empty page.
    /// </summary>
    public class PagerAdapterSearch : FragmentPagerAdapter
    {
        private readonly int NumberOfTabs;

        public PagerAdapterSearch(FragmentManager fragmentManager, int numberOfTabs) : base(fragmentManager)
        {
            NumberOfTabs = numberOfTabs;
        }

        public override int Count => NumberOfTabs;

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 2:
                    return new FragmentDrawsPredictions();
                default:
                    return new Fragment();
            }
        }
    }
}
