/*
 * Drives the app through AppSession, a disposable session whose Screen text each test checks after
 * the start and after scripted steps passed to Run or Login. Each test builds its own session, so
 * nothing carries over between tests. The constructor's optional arguments pick the platform, the
 * installed version and whether the server answers the version check.
 */
using Xunit;

namespace DalsaVo.Tests
{
    /// <summary>
    /// Jobs 1 to 3: the start with its version check, the Home tab and the News tab.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Start_passes_the_version_check_when_the_installed_version_is_the_required_one_or_newer()
        {
            // With version 1.0.0 the first screen must hold no alert block at all, so any alert
            // fails this test, not only the update one.
            using var app = new AppSession(appVersion: "1.0.0");
            Assert.DoesNotContain("--- alert", app.Screen);
        }

        [Fact]
        public void Start_asks_for_an_update_when_the_server_requires_a_newer_version()
        {
            // The expected text spans the title, the message and both buttons. A change to any of
            // them breaks the match.
            using var app = new AppSession(appVersion: "0.9");
            Assert.Contains("--- alert: Update Available\nPlease update application to continue!\n[Update] [Exit]", app.Screen);
        }

        [Fact]
        public void On_iOS_a_newer_required_version_gives_only_a_notice()
        {
            // The title and message match the default platform's alert, but only an OK button is
            // listed. That full string is what shows iOS offers no Exit.
            using var app = new AppSession(platform: "iOS", appVersion: "0.9.9");
            Assert.Contains("--- alert: Update Available\nPlease update application to continue!\n[OK]", app.Screen);
        }

        [Fact]
        public void A_failed_version_check_warns_and_Continue_goes_on()
        {
            using var app = new AppSession(serverUp: false);
            Assert.Contains("Version Check Failed for Android. Continue at your own risk!", app.Screen);
            // Only after both Continue and OK are tapped must the screen be free of alerts and
            // show the guest greeting.
            app.Run("tap Continue", "tap OK");
            Assert.DoesNotContain("--- alert", app.Screen);
            Assert.Contains("Hello, Guest", app.Screen);
        }

        [Fact]
        public void Home_greets_the_guest_then_the_user_and_opens_a_news_article()
        {
            using var app = new AppSession();
            Assert.Contains("Hello, Guest", app.Screen);
            // A guest must not see this service; the theory below reaches it only after logging
            // in.
            Assert.DoesNotContain("Carian Persendirian", app.Screen);

            app.Run("tap Counter hours during the holidays");
            Assert.Contains("=== News ===\nCounter hours during the holidays\nThe office counters close at noon", app.Screen);

            app.Login("siti@example.com", "siti123");
            // The test returns to the Home tab before reading the greeting from the screen that
            // Run returns.
            Assert.Contains("Hello, Siti Aminah", app.Run("tab Home"));
        }

        [Theory]
        [InlineData("Semakan Perserahan", "=== Semakan Perserahan ===")]
        [InlineData("Cukai Tanah", "=== Cukai Tanah & Petak ===\nPGNHM No./Account No.")]
        [InlineData("Carian Persendirian", "=== Carian Persendirian ===")]
        [InlineData("Carian Rasmi", "=== Carian Rasmi ===")]
        public void Home_starts_each_service(string button, string page)
        {
            using var app = new AppSession();
            app.Login("siti@example.com", "siti123");
            // Each row logs in, goes back to Home and taps its button. The Cukai Tanah row also
            // checks the first field label.
            Assert.Contains(page, app.Run("tab Home", "tap " + button));
        }

        [Fact]
        public void News_tab_lists_the_news_and_opens_an_article()
        {
            using var app = new AppSession();
            // The trailing newline makes the match end at the full item title.
            Assert.Contains("item: Quit rent due by 31 May\n", app.Run("tab News"));
            Assert.Contains("Quit rent for the year must be paid by 31 May", app.Run("tap Quit rent due by 31 May"));
        }
    }
}
