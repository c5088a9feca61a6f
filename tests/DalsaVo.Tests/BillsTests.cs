/*
 * Exercises the Bills tab, the saved-account list and the guest quit-rent search through
 * AppSession, checking screen text, the address each payment or document opens as a web page, and
 * the selected account kept in Preferences. SignedIn logs in the seeded user and switches to
 * Bills, so each signed-in test starts on the first saved account. Other tests vary the platform,
 * which changes the payment host, or the device culture, to check that ringgit amounts keep a dot
 * decimal under a comma-decimal culture.
 */
using System;
using Xamarin.Essentials;
using Xunit;

namespace DalsaVo.Tests
{
    /// <summary>
    /// Jobs 7 to 9: the Bills tab, the saved accounts (CukaiPage, CukaiAddPage) and the guest's
    /// quit-rent search and payment.
    /// </summary>
    public class BillsTests
    {
        /// <summary>
        /// Login runs from the Profile tab, so Bills is selected afterwards; the caller owns the
        /// returned session and must dispose it, which every caller here does with using.
        /// </summary>
        static AppSession SignedIn(string platform = "Android", string deviceCulture = null)
        {
            var app = new AppSession(platform: platform, deviceCulture: deviceCulture);
            app.Login("siti@example.com", "siti123");
            app.Run("tab Bills");
            return app;
        }

        [Fact]
        public void Bills_shows_the_first_saved_account_unpaid_and_Pay_opens_its_payment()
        {
            using var app = SignedIn();
            // The first saved account is unpaid at 1,234.50, printed with a thousands comma, and
            // both More and Pay are enabled.
            Assert.Contains("tap: Rumah\n[2] (icon e313)\nI need to pay\nRM\n1,234.50\n[3] More\n[4] Pay\n", app.Screen);
            Assert.Contains("PGNHM No.\n050102HSD00000123\nAccount No.\nA1001", app.Screen);
            // On Android, Pay puts the user's name and email into the payment path URL-encoded, a
            // space as + and @ as %40, followed by the account's title number.
            Assert.Contains("=== Payment ===\n(web page) https://payment.quitrent.example/quit-rent/payment/mobile/Siti+Aminah/siti%40example.com/050102HSD00000123", app.Run("tap Pay"));
        }

        [Fact]
        public void On_a_comma_decimal_device_the_amounts_still_read_as_ringgit()
        {
            // With de-DE as the current culture the amount must still read 1,234.50, so the test
            // fails if amounts are parsed or formatted with the device culture.
            using var app = SignedIn(deviceCulture: "de-DE");
            Assert.Contains("I need to pay\nRM\n1,234.50\n", app.Screen);
            Assert.Contains("item: Rumah | RM 1,234.50 |", app.Run("tap Rumah"));
        }

        [Fact]
        public void On_iOS_Pay_opens_the_basic_payment_page()
        {
            // On iOS both the signed-in Pay and the guest Pay must use another payment host, with
            // the same path layout as on Android.
            using var app = SignedIn("iOS");
            Assert.Contains("(web page) https://payment.landoffice.example/quit-rent/payment/mobile/Siti+Aminah/siti%40example.com/050102HSD00000123", app.Run("tap Pay"));

            // The guest's name and email are asked for in two prompts; a "type" command without a
            // field number answers the open prompt.
            app.Run("tab Home", "tap Cukai Tanah", "type 1 050102HSD00000123", "tap Search", "tap Pay", "type Ali Bakar");
            Assert.Contains("(web page) https://payment.landoffice.example/quit-rent/payment/mobile/Ali+Bakar/ali%40example.com/050102HSD00000123", app.Run("type ali@example.com"));
        }

        [Fact]
        public void Bills_More_offers_the_receipt_only_when_paid_and_opens_bill_and_receipt()
        {
            using var app = SignedIn();
            // For an unpaid account the More sheet lists View Bill and Remove Account, but no View
            // Receipt.
            Assert.Contains("--- action sheet: More ...\n[View Bill] [Remove Account] [Cancel]", app.Run("tap More"));
            Assert.Contains("(web page) https://landoffice.example/node/mobile/bill/quit-rent/050102HSD00000123", app.Run("tap View Bill"));

            // back closes the bill page, and choosing Kebun from the account picker switches
            // account and stores its number as SelectedAccountNo.
            app.Run("back", "tap Rumah", "tap Kebun");
            Assert.Contains("tap: Kebun", app.Screen);
            // A paid account disables Pay and adds View Receipt, which opens a page addressed by a
            // receipt number from the server.
            Assert.Contains("I have paid\nRM\n80.00\n[3] More\n[4] Pay  (disabled)", app.Screen);
            Assert.Equal("A1002", Preferences.Get("SelectedAccountNo", ""));
            Assert.Contains("[View Bill] [View Receipt] [Remove Account] [Cancel]", app.Run("tap More"));
            Assert.Contains("(web page) https://portal.example/node/mobile/receipt/quit-rent/R2026-0042", app.Run("tap View Receipt"));
        }

        [Fact]
        public void Remove_Account_removes_it_on_the_server_until_none_is_left()
        {
            using var app = SignedIn();
            // Removing the first account moves the picker on to the next; removing that one too
            // leaves only Add Account, which leads to an empty My Accounts list.
            app.Run("tap More", "tap Remove Account");
            Assert.Contains("tap: Kebun", app.Screen);
            app.Run("tap More", "tap Remove Account");
            Assert.Contains("[1] Add Account", app.Screen);
            Assert.Contains("My Accounts\n[1] Add\n---", app.Run("tap Add Account"));
        }

        [Fact]
        public void CukaiPage_lists_amounts_and_payment_state_and_adds_an_account()
        {
            using var app = SignedIn();
            // Each list item shows name, amount, title number and a payment state with its colour:
            // red for unpaid, green for paid.
            app.Run("tap Rumah");
            Assert.Contains("item: Rumah | RM 1,234.50 | 050102HSD00000123 | Unpaid {Red}\n", app.Screen);
            Assert.Contains("item: Kebun | RM 80.00 | 050101GRN00000456 | Paid {Green}\n", app.Screen);

            app.Run("tap Add", "type 1 Kedai");
            // Save stays disabled until both the name and the number are filled.
            Assert.Contains("[1] Save  (disabled)", app.Screen);
            app.Run("type 2 A9999", "tap Save");
            // The server refuses an unknown account number, and its message is shown unchanged in
            // the failure alert.
            Assert.Contains("Add Failed!\nStatus: NOT_FOUND\nMessage: Akaun tidak dijumpai", app.Screen);

            app.Run("tap OK", "type 2 050203HSD00000321", "tap Save");
            // A valid number adds the account with the amount and state the server returns.
            Assert.Contains("item: Kedai | RM 45.00 | 050203HSD00000321 | Unpaid {Red}", app.Screen);

            // Pointing DALSAVO_SERVER at port 1 mid-session makes the next save meet a refused
            // connection, shown in an Exception alert; the next AppSession sets the variable
            // again.
            Environment.SetEnvironmentVariable("DALSAVO_SERVER", "http://127.0.0.1:1");
            Assert.Contains("--- alert: Exception\nOnAdd Exception: - Connection refused", app.Run("tap Add", "type 1 Dusun", "type 2 A1003", "tap Save"));
        }

        [Fact]
        public void An_inactive_account_cannot_be_paid()
        {
            using var app = SignedIn();
            // A1003 is accepted as an account, but it is inactive, so Pay reports the account
            // status instead of opening a page.
            app.Run("tap Rumah", "tap Add", "type 1 Kedai", "type 2 A1003", "tap Save", "tap Kedai");
            Assert.Contains("tap: Kedai", app.Screen);
            Assert.Contains("Account Status: Inactive", app.Run("tap Pay"));
        }

        [Fact]
        public void Guest_search_shows_the_servers_message_for_an_unknown_number()
        {
            using var app = new AppSession();
            // A guest reaches the search from Home's Cukai Tanah entry without logging in; the
            // server's not-found message stands in place of the account details.
            app.Run("tap Cukai Tanah", "type 1 X404", "tap Search");
            Assert.Contains("=== Account Search ===\nAkaun tidak dijumpai\n", app.Screen);
        }

        [Fact]
        public void Guest_pays_after_giving_name_and_email_and_cancelling_either_aborts()
        {
            using var app = new AppSession();
            app.Run("tap Cukai Tanah", "type 1 050102HSD00000123", "tap Search");
            Assert.Contains("I need to pay\nRM\n1,234.50\n[1] More\n[2] Pay", app.Screen);
            // The guest's More sheet has no Remove Account, and for an unpaid account no View
            // Receipt.
            Assert.Contains("[View Bill] [Cancel]", app.Run("tap More"));

            // Cancelling at either prompt, name or email, returns to the search screen without
            // opening a page.
            app.Run("tap Cancel", "tap Pay", "tap Cancel");
            Assert.Contains("=== Account Search ===", app.Screen);
            app.Run("tap Pay", "type Ali", "tap Cancel");
            Assert.Contains("=== Account Search ===", app.Screen);

            Assert.Contains("--- prompt: Full Name", app.Run("tap Pay"));
            Assert.Contains("--- prompt: Email", app.Run("type Ali Bakar"));
            Assert.Contains("(web page) https://payment.quitrent.example/quit-rent/payment/mobile/Ali+Bakar/ali%40example.com/050102HSD00000123", app.Run("type ali@example.com"));
        }

        [Fact]
        public void Guest_sees_a_paid_account_with_its_receipt()
        {
            using var app = new AppSession();
            // The search also accepts an account number such as A1002, and a paid account offers
            // its receipt to a guest too.
            app.Run("tap Cukai Tanah", "type 1 A1002", "tap Search");
            Assert.Contains("I have paid\nRM\n80.00\n[1] More\n[2] Pay  (disabled)", app.Screen);
            Assert.Contains("[View Bill] [View Receipt] [Cancel]", app.Run("tap More"));
            Assert.Contains("(web page) https://portal.example/node/mobile/receipt/quit-rent/R2026-0042", app.Run("tap View Receipt"));
        }
    }
}
