/*
 * Gives the settings section's view pager its pages: position 0 gets a new FragmentSettings, any
 * other position a plain empty Fragment, and Count is the tab count passed in.
 */
using AndroidX.Fragment.App;

namespace KinoStats
{
    /// <summary>
    /// The settings section's single page.
    /// </summary>
    public class PagerAdapterSettings : FragmentPagerAdapter
    {
        /// <summary>
        /// Kept as given, so a count above 1 only adds blank pages.
        /// </summary>
        private readonly int NumberOfTabs;

        public PagerAdapterSettings(FragmentManager fragmentManager, int numberOfTabs) : base(fragmentManager)
        {
            NumberOfTabs = numberOfTabs;
        }

        public override int Count => NumberOfTabs;

        public override Fragment GetItem(int position)
        {
            switch (position)
            {
                case 0:
                    return new FragmentSettings();
                default:
                    return new Fragment();
            }
        }
    }
}
