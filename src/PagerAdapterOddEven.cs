/*
 * Gives the odd/even section's view pager a newly built fragment for each tab position, and Count
 * repeats the tab count passed in, so that count and the three cases in GetItem have to agree.
 */
using AndroidX.Fragment.App;

namespace KinoStats
{
    /// <summary>
    /// Pages of the odd/even section: results, delays and notifications.
    /// </summary>
    public class PagerAdapterOddEven : FragmentPagerAdapter
    {
        private readonly int NumberOfTabs;

        public PagerAdapterOddEven(FragmentManager fragmentManager, int numberOfTabs) : base(fragmentManager)
        {
            NumberOfTabs = numberOfTabs;
        }

        public override int Count => NumberOfTabs;

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return new FragmentOddEvenResults();
                case 1:
                    return new FragmentOddEvenDelays();
                case 2:
                    return new FragmentOddEvenNotifications();
                // Reached only when more than three tabs are passed in, and then shows a blank
                // page.
                default:
                    return new Fragment();
            }
        }
    }
}
