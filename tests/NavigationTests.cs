/*
 * Opens each drawer item after closing the start-up guide, and checks the section title, the
 * selected tab marked with an asterisk, that tab's page, and that the drawer has closed; then
 * checks that back closes an open drawer before leaving the app.
 */
using Xunit;

namespace KinoStats.Tests
{
    public class NavigationTests : PhoneTest
    {
        [Theory]
        [InlineData("Nav_OddEvenResults", "== KinoStats - Μονά/Ζυγά ==", "*Μονά/Ζυγά | Καθυστερήσεις | Ειδοποιήσεις", "showDrawsButton")]
        [InlineData("Nav_OddEvenDelays", "== KinoStats - Μονά/Ζυγά ==", "Μονά/Ζυγά | *Καθυστερήσεις | Ειδοποιήσεις", "showDelaysButtonODD")]
        [InlineData("Nav_OddEvenNotifications", "== KinoStats - Μονά/Ζυγά ==", "Μονά/Ζυγά | Καθυστερήσεις | *Ειδοποιήσεις", "buttonEnableNotifications")]
        [InlineData("Nav_ColumnsStatistics", "== KinoStats - Στήλες ==", "*Στατιστικά | Αριθμοί στηλών", null)]
        [InlineData("Nav_ColumnsResultsPerNumbers", "== KinoStats - Στήλες ==", "Στατιστικά | *Αριθμοί στηλών", "ShowColumnsPerNumbers")]
        public void DrawerItemsOpenTheirSectionTabAndPage(string item, string title, string tabs, string pageView)
        {
            // Closes the guide shown on the first start in the fresh data folder.
            Phone.Do("tap OK");
            string screen = Phone.Do("drawer " + item);
            Assert.Contains(title, screen);
            Assert.Contains("tabLayout (TabLayout) " + tabs, screen);
            // The column statistics tab has no page of its own: an empty page.
            if (pageView != null) Assert.Contains("  " + pageView + " (", screen);
            else Assert.DoesNotContain("ShowColumnsPerNumbers", screen);
            Assert.DoesNotContain("nav_view", screen);
        }

        [Fact]
        public void BackClosesAnOpenDrawerBeforeLeavingTheApp()
        {
            Phone.Do("tap OK");
            // menu opens the drawer, which shows as nav_view.
            Assert.Contains("nav_view (NavigationView)", Phone.Do("menu"));
            string screen = Phone.Do("back");
            Assert.DoesNotContain("nav_view", screen);
            Assert.Contains("== KinoStats - Αναζήτηση κληρώσεων ==", screen);
            // A second back leaves the app for the home screen.
            Assert.Contains("== home screen ==", Phone.Do("back"));
        }
    }
}
