/*
 * Gives each test its own phone, booted on first use of Phone in a data folder unique to that
 * test, and checks the app's first screen: the search section with its three tabs.
 */
using System;
using System.IO;
using Device;
using Xunit;

namespace KinoStats.Tests
{
    // Boots the app on the host as the device does, in a fresh data folder each time.
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string Data = Path.Combine(Path.GetTempPath(), "kinostats-test-" + Guid.NewGuid().ToString("N"));
        Phone phone;

        protected Phone Phone => phone ??= Phone.Boot(Data);

        public virtual void Dispose()
        {
            phone?.Dispose();
            phone = null;
            // Called after every test, whether or not that test booted a phone.
            Plugin.InAppBilling.StoreStandIn.Reset();
        }
    }

    public class AppTests : PhoneTest
    {
        [Fact]
        public void StartsOnTheSearchSectionWithItsThreeTabs()
        {
            string screen = Phone.Screen();
            Assert.Contains("== KinoStats - Αναζήτηση κληρώσεων ==", screen);
            Assert.Contains("tabLayout (TabLayout) *Αναζήτηση | Συχνότητα | Προβλέψεις", screen);
        }
    }
}
