/*
 * Opens the template pages by route name through the go command, then checks the text of Screen,
 * the screen Run returns, and Printed, which holds the browser line.
 */
using Xunit;

namespace DalsaVo.Tests
{
    /// <summary>
    /// Job 13: the template's LoginPage, AboutPage, ItemsPage, NewItemPage and ItemDetailPage.
    /// </summary>
    public class TemplateTests
    {
        [Fact]
        public void LoginPage_leads_to_AboutPage_whose_buttons_open_the_browser_and_lead_back()
        {
            using var app = new AppSession();
            Assert.Contains("[1] Login", app.Run("go //LoginPage"));
            Assert.Contains("=== About ===\nStart developing now", app.Run("tap Login"));
            app.Run("tap Learn more");
            Assert.Contains("[browser] opens https://aka.ms/xamarin-quickstart", app.Printed);
            // A second Login tap on the About page must lead away from it, so the returned screen
            // contains no About.
            Assert.DoesNotContain("About", app.Run("tap Login"));
        }

        [Fact]
        public void ItemsPage_lists_the_store_adds_a_new_item_and_opens_its_details()
        {
            using var app = new AppSession();
            // The list must already hold a sixth item before anything is added.
            Assert.Contains("item: Sixth item | This is an item description.", app.Run("go ItemsPage"));
            app.Run("tap Add", "type 1 Seventh item");
            // With only the first field filled, Save is shown as disabled. The test types the
            // description and only then taps Save.
            Assert.Contains("[2] Save  (disabled)", app.Screen);
            app.Run("type 2 Added here", "tap Save");
            Assert.Contains("item: Seventh item | Added here", app.Screen);
            Assert.Contains("Text:\nSeventh item\nDescription:\nAdded here", app.Run("tap Seventh item"));
        }

        [Fact]
        public void NewItemPage_Cancel_adds_nothing()
        {
            using var app = new AppSession();
            // Both fields are filled before Cancel, so the typed text would show in the list if
            // Cancel saved it.
            app.Run("go ItemsPage", "tap Add", "type 1 Kept out", "type 2 never", "tap Cancel");
            Assert.Contains("=== Browse ===", app.Screen);
            Assert.DoesNotContain("Kept out", app.Screen);
        }
    }
}
