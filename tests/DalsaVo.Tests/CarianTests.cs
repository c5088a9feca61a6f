/*
 * Covers the Carian Persendirian and Carian Rasmi title searches, their order histories and the
 * Semakan Perserahan lookup, driving AppSession and checking screen text and the payment pages
 * that open. SignedIn logs in and returns to Home, and Fill walks through the office, matter and
 * Hakmilik pages, so each search test varies only the matter, mukim, title type and number. The
 * clock handed to AppSession reaches the server, which lets the theories test office hours and
 * holidays. The last test calls Utilities.Helper.GetKodPejabat directly against the static
 * Preferences store.
 */
using Xamarin.Essentials;
using Xunit;

namespace DalsaVo.Tests
{
    /// <summary>
    /// Jobs 10 to 12: Carian Persendirian and Carian Rasmi with their history, and Semakan
    /// Perserahan.
    /// </summary>
    public class CarianTests
    {
        /// <summary>
        /// AppSession parses the clock with the invariant culture; the default, Monday 2026-12-14
        /// at 10:00, has to fall inside operation hours for the search form to offer Search.
        /// </summary>
        static AppSession SignedIn(string email, string password, string clock = "2026-12-14T10:00:00", string platform = "Android", string deviceCulture = null)
        {
            var app = new AppSession(platform: platform, clock: clock, deviceCulture: deviceCulture);
            app.Login(email, password);
            app.Run("tab Home");
            return app;
        }

        /// <summary>
        /// Picks office, matter and a title number built on the Hakmilik page.
        /// </summary>
        static string Fill(AppSession app, string urusan, string mukim, string jenis, string noHakmilik) =>
            app.Run("tap Pejabat", "tap 01 - Pejabat Tanah Galian Kuala Lumpur", "tap Urusan", "tap " + urusan,
                "tap Hakmilik", "tap Daerah", "tap 01 - Kuala Lumpur", "tap Mukim", "tap " + mukim,
                "tap Jenis Hakmilik", "tap " + jenis, "type 1 " + noHakmilik, "tap Confirm");

        [Fact]
        public void Carian_Persendirian_builds_the_title_searches_it_and_pays_for_an_order()
        {
            using var app = SignedIn("siti@example.com", "siti123");
            app.Run("tap Carian Persendirian");
            // A private search has no Peguam field, and Search stays disabled until office, matter
            // and title are chosen.
            Assert.DoesNotContain("Peguam", app.Screen);
            Assert.Contains("[5] Search  (disabled)", app.Screen);

            // Field 1 holds the title number built on the Hakmilik page, ending in HSD and 123
            // zero-padded to eight digits.
            Fill(app, "CSHSD", "02 - Batu", "HSD", "123");
            Assert.Contains("= 01 - Pejabat Tanah Galian Kuala Lumpur\n[3] Urusan\n= CSHSD - Carian Persendirian Hakmilik Daftar\n[4] Hakmilik\n<field 1> 050102HSD00000123\n[5] Search\n", app.Screen);

            app.Run("tap Search");
            // The result lists office, matter, title and the RM 30.00 charge; Pay opens a page for
            // ORD0004, the number after the three orders already on the server.
            Assert.Contains("Pejabat Tanah Galian Kuala Lumpur\nCarian Persendirian Hakmilik Daftar\n050102HSD00000123\nRM 30.00\n[2] Pay", app.Screen);
            Assert.Contains("(web page) https://payment.quitrent.example/search/payment/ORD0004", app.Run("tap Pay"));

            // The toolbar opens this user's private history, which holds the new order but not
            // ORD0002, a Rasmi order shown in the other history.
            app.Run("back", "tap toolbar");
            Assert.Contains("item: ORD0001 | RM 30.00 | 050101GRN00000456 | Selesai\n", app.Screen);
            Assert.Contains("item: ORD0004 | RM 30.00 | 050102HSD00000123 | Pesanan Diterima\n", app.Screen);
            Assert.DoesNotContain("ORD0002", app.Screen);
        }

        [Fact]
        public void On_a_comma_decimal_device_the_dotted_charge_is_charged_and_listed_as_is()
        {
            // Under de-DE the server's dotted charge must be shown and charged as sent; parsed
            // with de-DE rules, "30.00" would read as 3000.
            using var app = SignedIn("siti@example.com", "siti123", deviceCulture: "de-DE");
            app.Run("tap Carian Persendirian");
            Fill(app, "CSHSD", "02 - Batu", "HSD", "123");
            Assert.Contains("050102HSD00000123\nRM 30.00\n[2] Pay", app.Run("tap Search"));
            Assert.Contains("item: ORD0004 | RM 30.00 |", app.Run("tap Pay", "back", "tap toolbar"));
        }

        [Fact]
        public void The_Mukim_list_follows_the_chosen_district_and_a_list_filters_as_typed()
        {
            using var app = SignedIn("siti@example.com", "siti123");
            // Typing into field 1 filters a list, and the lower-case "gombak" still keeps the
            // Gombak district while dropping Kuala Lumpur.
            app.Run("tap Carian Persendirian", "tap Hakmilik", "tap Daerah", "type 1 gombak");
            Assert.DoesNotContain("Kuala Lumpur", app.Screen);
            // After Gombak is chosen, the Mukim list holds that district's entries, so Batu is
            // absent.
            app.Run("tap 02 - Gombak", "tap Mukim");
            Assert.Contains("item: 03 - Rawang", app.Screen);
            Assert.DoesNotContain("Batu", app.Screen);
        }

        [Fact]
        public void The_title_status_decides_Pay_or_the_reason()
        {
            using var app = SignedIn("siti@example.com", "siti123");
            app.Run("tap Carian Persendirian");
            Fill(app, "CSHSD", "01 - Bandar Kuala Lumpur", "GRN", "789");
            Assert.Contains("RM 30.00\nBATAL {Red}", app.Run("tap Search"));
            // "tap 1" leaves the result for a fresh search form before the next Fill.
            app.Run("tap 1");
            // HSD 123 is payable under CSHSD in the first test but BATAL under CSHSB, so the
            // outcome depends on the matter as well as the title.
            Fill(app, "CSHSB", "02 - Batu", "HSD", "123");
            Assert.Contains("BATAL {Red}", app.Run("tap Search"));
            app.Run("tap 1");
            Fill(app, "CSHSB", "01 - Bandar Kuala Lumpur", "GRN", "456");
            Assert.Contains("RM 30.00\n[2] Pay", app.Run("tap Search"));
            app.Run("tap 1");
            Fill(app, "CSHSD", "01 - Bandar Kuala Lumpur", "GRN", "999");
            // A title number the server does not know yields TIDAK WUJUD in red.
            Assert.Contains("TIDAK WUJUD {Red}", app.Run("tap Search"));
        }

        /// <summary>
        /// The first clock is a Sunday and the second is 13:00 on the default Monday, both outside
        /// operation hours; the server treats the third date as a public holiday.
        /// </summary>
        [Theory]
        [InlineData("2026-12-13T10:00:00", "Outside Operation Hour\nOperation Hour\nMONDAY")]
        [InlineData("2026-12-14T13:00:00", "Outside Operation Hour\nOperation Hour\nMONDAY")]
        [InlineData("2026-12-25T10:00:00", "Public Holiday\n")]
        public void Outside_office_hours_or_on_a_holiday_the_search_says_so(string clock, string shown)
        {
            using var app = SignedIn("siti@example.com", "siti123", clock);
            app.Run("tap Carian Persendirian");
            // Either notice takes the place of the form, so no Search button appears.
            Assert.Contains(shown, app.Screen);
            Assert.DoesNotContain("Search", app.Screen);
        }

        [Fact]
        public void Carian_Rasmi_for_a_representative_uses_his_lawyers_and_orders_CR_on_iOS()
        {
            // The representative signs in on iOS, which changes the payment host, and the Peguam
            // list offers only this representative's lawyers.
            using var app = SignedIn("wakil@example.com", "wakil123", platform: "iOS");
            app.Run("tap Carian Rasmi", "tap Peguam");
            Assert.Contains("item: L02 - Puan Mei Ling", app.Screen);
            Assert.DoesNotContain("Rajesh", app.Screen);

            // Carian Rasmi offers only CR matters, so CSHSD is absent; back closes the matter list
            // before Fill opens it again.
            app.Run("tap L02 - Puan Mei Ling", "tap Urusan");
            Assert.DoesNotContain("CSHSD", app.Screen);
            app.Run("back");
            Fill(app, "CRHSD", "02 - Batu", "HSD", "123");
            Assert.Contains("= L02 - Puan Mei Ling", app.Screen);
            // The official search is charged RM 60.00, twice the private one.
            Assert.Contains("RM 60.00\n[2] Pay", app.Run("tap Search"));
            Assert.Contains("(web page) https://payment.landoffice.example/search/payment/ORD0004", app.Run("tap Pay"));

            // This representative's Rasmi history holds only the new order, numbered after the
            // three orders already on the server.
            Assert.Contains("=== Transaction ===\n[1] item: ORD0004 | RM 60.00 | 050102HSD00000123 | Pesanan Diterima\n", app.Run("back", "tap toolbar"));
        }

        [Fact]
        public void History_Rasmi_names_each_order_state()
        {
            using var app = SignedIn("siti@example.com", "siti123");
            // The Rasmi history names each order state in words and leaves out ORD0001, which is a
            // private order.
            app.Run("tap Carian Rasmi", "tap toolbar");
            Assert.Contains("item: ORD0002 | RM 60.00 | 050101GRN00000456 | Sedia Dipungut\n", app.Screen);
            Assert.Contains("item: ORD0003 | RM 60.00 | 050102HSD00000123 | Batal/Gagal Pembayaran\n", app.Screen);
            Assert.DoesNotContain("ORD0001", app.Screen);
        }

        /// <summary>
        /// Each case pairs an office, a matter and a submission number with the expected status and
        /// its colour.
        /// </summary>
        [Theory]
        [InlineData("01 - Pejabat Tanah Galian Kuala Lumpur", "P01 - Pindahmilik", "P123/2026", "Dalam Proses {Orange}")]
        [InlineData("01 - Pejabat Tanah Galian Kuala Lumpur", "G01 - Gadaian", "G55/2026", "Didaftarkan {Green}")]
        [InlineData("02 - Pejabat Tanah Daerah Gombak", "P01 - Pindahmilik", "P9/2026", "Ditolak {Red}")]
        public void Semakan_Perserahan_shows_the_status_in_its_colour(string pejabat, string urusan, string no, string shown)
        {
            using var app = new AppSession();
            // Filling field 1 with only the partial number P123 leaves Search disabled; retyping
            // the full number enables it.
            app.Run("tap Semakan Perserahan", "tap Pejabat", "tap " + pejabat, "tap Urusan", "tap " + urusan, "type 1 P123");
            Assert.Contains("[3] Search  (disabled)", app.Screen);
            app.Run("type 1 " + no, "tap Search");
            Assert.Contains("No. Perserahan\n" + no + "\n" + shown + "\n", app.Screen);
        }

        [Fact]
        public void Semakan_Perserahan_shows_the_servers_failure_for_an_unknown_number()
        {
            using var app = new AppSession();
            // "tap 01 -" and "tap G01" name list entries by the start of their labels, going by
            // how these taps are resolved here.
            app.Run("tap Semakan Perserahan", "tap Pejabat", "tap 01 -", "tap Urusan", "tap G01", "type 1 X1/2026", "tap Search");
            Assert.Contains("Semakan Perserahan Failed!\nStatus: NOT_FOUND\nMessage: Perserahan tidak dijumpai", app.Screen);
        }

        [Fact]
        public void GetKodPejabat_maps_an_office_kod_by_the_stored_list()
        {
            // This test runs without an AppSession and relies on parallelization being disabled,
            // since Preferences is one static store; with no PejabatList stored, GetKodPejabat
            // returns a dash.
            Preferences.Remove("PejabatList");
            Assert.Equal("-", Utilities.Helper.GetKodPejabat("01"));
            Preferences.Set("PejabatList", "[{\"kod\":\"01\",\"kodPejabat\":\"PTGKL\"},{\"kod\":\"02\",\"kodPejabat\":\"PTDGB\"}]");
            // The stored JSON maps kod 02 to its kodPejabat, while kod 09 is not listed and also
            // gives the dash; the list stays in Preferences after the test.
            Assert.Equal("PTDGB", Utilities.Helper.GetKodPejabat("02"));
            Assert.Equal("-", Utilities.Helper.GetKodPejabat("09"));
        }
    }
}
