using AndroidX.Fragment.App;

namespace KinoStats
{
    /// <summary>
    /// Pages of the columns section; the column statistics tab has no page of its own, so it
    /// shows an empty page.
    /// </summary>
    public class PagerAdapterColumns : FragmentPagerAdapter
    {
        private readonly int NumberOfTabs;

        public PagerAdapterColumns(FragmentManager fragmentManager, int numberOfTabs) : base(fragmentManager)
        {
            NumberOfTabs = numberOfTabs;
        }

        public override int Count => NumberOfTabs;

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 1:
                    return new FragmentColumnsNumCount();
                default:
                    return new Fragment();
            }
        }
    }
}
