/*
 * Drives the account flows end to end through AppSession, which starts a fresh server and phone
 * for each test, sends tab, tap and type commands, and checks the screen text the phone renders or
 * the session keys left in Preferences. Each test opens its session in a using block, so Dispose
 * stops the phone and server and restores the console and culture even when an assertion fails.
 * Preferences is one static store, so the UserId, UserFullname and related keys checked here show
 * what that test's own login wrote.
 */
using Xamarin.Essentials;
using Xunit;

namespace DalsaVo.Tests
{
    /// <summary>
    /// Jobs 4 to 6: login, creating an account and the Profile tab.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void Login_is_enabled_with_both_fields_shows_the_servers_refusal_and_keeps_the_session()
        {
            // Going by the commands used throughout, "type N text" fills the Nth numbered field,
            // so with only field 1 filled Login must still show as disabled.
            using var app = new AppSession();
            app.Run("tab Bills", "tap Login", "type 1 siti@example.com");
            Assert.Contains("[1] Login  (disabled)", app.Screen);

            // A wrong password must surface the server's status and message in the alert, so the
            // assertion pins all three lines together.
            app.Run("type 2 wrong", "tap Login");
            Assert.Contains("Login Failed!\nStatus: UNAUTHORIZED\nMessage: Wrong password", app.Screen);

            // The failure alert has to be dismissed with OK before field 2 can be retyped; after a
            // good login the phone returns to the Bills tab it started from, showing the first
            // saved account.
            app.Run("tap OK", "type 2 siti123", "tap Login");
            Assert.Contains("tap: Rumah", app.Screen);
            // The session keys are read straight from Preferences with an empty default, so an
            // empty result means the key was never written.
            Assert.Equal("1", Preferences.Get("UserId", ""));
            Assert.Equal("Siti Aminah", Preferences.Get("UserFullname", ""));
            Assert.Equal("siti@example.com", Preferences.Get("UserEmail", ""));
        }

        [Fact]
        public void Create_Account_registers_a_representative_who_can_then_log_in()
        {
            using var app = new AppSession();
            // Typing into field 1 of the account-type list filters it, and the filter "wakil" must
            // hide the Orang Awam entry.
            app.Run("tab Profile", "tap Login", "tap Create Account", "tap Account Type", "type 1 wakil");
            Assert.DoesNotContain("Orang Awam", app.Screen);

            // Fields 7 and 8 are left untouched, and the first attempt uses the short NRIC 123,
            // which the server refuses as not a registered representative.
            app.Run("tap 08 - Wakil Penyampai", "type 1 Ali", "type 2 ali@example.com", "type 3 0123", "type 4 123",
                "type 5 Jalan 1", "type 6 Taman 2", "type 9 50000", "type 10 Kuala Lumpur", "type 11 14 - Kuala Lumpur",
                "type 12 pw1", "type 13 pw1", "tap Register");
            Assert.Contains("Status: NOT_FOUND\nMessage: NRIC is not a registered representative", app.Screen);

            // With a valid NRIC the next check is the password confirmation, so field 13 is
            // changed to differ from field 12.
            app.Run("tap OK", "type 4 700101015555", "type 13 pw2", "tap Register");
            Assert.Contains("Password confirmation did not match!", app.Screen);

            // Matching passwords register the account and return to the Login screen, with the
            // success alert on top.
            app.Run("tap OK", "type 13 pw1", "tap Register");
            Assert.Contains("=== Login ===", app.Screen);
            Assert.Contains("Registration successful", app.Screen);

            // Role 08 and rep code R001 are not typed in any field above, so finding them in
            // Preferences shows they came from the server's login reply.
            app.Run("tap OK", "type 1 ali@example.com", "type 2 pw1", "tap Login");
            Assert.Contains("Ali\nEmail\nali@example.com", app.Screen);
            Assert.Equal("08", Preferences.Get("UserRole", ""));
            Assert.Equal("R001", Preferences.Get("UserRepCode", ""));
        }

        [Fact]
        public void Profile_offers_login_without_a_session_and_shows_the_users_details_with_one()
        {
            using var app = new AppSession();
            // Without a session the Profile tab offers only Login and About as its first two
            // entries.
            Assert.Contains("[1] Login\n[2] About", app.Run("tab Profile"));
            app.Login("siti@example.com", "siti123");
            // The whole details block is matched as one string, so the field order and the Change
            // Password entry directly after it are pinned together.
            Assert.Contains("Name\nSiti Aminah\nEmail\nsiti@example.com\nIdentification No.\n800202025678\nPhone No.\n0123456789\n[1] Change Password", app.Screen);
            // The About page shows the version that AppSession passes through DALSAVO_APP_VERSION,
            // 1.0.2 by default, and "tap 1" then returns to Profile.
            Assert.Contains("Version 1.0.2", app.Run("tap About"));
            Assert.Contains("=== Profile ===", app.Run("tap 1"));
        }

        [Fact]
        public void Change_Password_checks_the_current_password_and_the_new_one_then_logs_in()
        {
            using var app = new AppSession();
            app.Login("siti@example.com", "siti123");
            // The new password and its confirmation match here, so the only failing input is the
            // current password in field 1.
            app.Run("tap Change Password", "type 1 nope", "type 2 new1", "type 3 new1", "tap Change");
            Assert.Contains("Change Password Failed!\nStatus: UNAUTHORIZED\nMessage: Wrong current password", app.Screen);

            // Field 2 keeps new1 from the first attempt and only fields 1 and 3 are retyped, so
            // this attempt fails on the confirmation alone.
            app.Run("tap OK", "type 1 siti123", "type 3 new2", "tap Change");
            Assert.Contains("Message: New password confirmation did not match", app.Screen);

            app.Run("tap OK", "type 3 new1", "tap Change");
            Assert.Contains("Change Password Success!", app.Screen);

            // Logging out and back in with new1 shows that the server stored the new password.
            app.Run("tap OK", "tap Logout", "tap Yes");
            Assert.Contains("Siti Aminah", app.Login("siti@example.com", "new1"));
        }

        [Fact]
        public void Delete_Account_asks_then_checks_the_password_and_ends_the_account_and_session()
        {
            using var app = new AppSession();
            app.Login("siti@example.com", "siti123");
            // Answering No to the confirmation must leave the Profile screen in place.
            app.Run("tap Delete Account", "tap No");
            Assert.Contains("=== Profile ===", app.Screen);

            // After Yes a password screen appears, and a wrong password is refused with
            // UNAUTHORIZED.
            app.Run("tap Delete Account", "tap Yes", "type 1 wrong", "tap Delete");
            Assert.Contains("Delete Account Failed!\nStatus: UNAUTHORIZED", app.Screen);

            app.Run("tap OK", "type 1 siti123", "tap Delete");
            Assert.Contains("Delete Account Success!", app.Screen);
            // Dismissing the success alert ends the session: Profile falls back to the guest
            // entries and UserId reads back empty.
            app.Run("tap OK");
            Assert.Contains("[1] Login\n[2] About", app.Screen);
            Assert.Equal("", Preferences.Get("UserId", ""));

            // A fresh login must fail because the server no longer has the account.
            Assert.Contains("Message: No account with this email", app.Login("siti@example.com", "siti123"));
        }

        [Fact]
        public void Feedback_composes_a_mail_signed_by_the_user()
        {
            using var app = new AppSession();
            app.Login("siti@example.com", "siti123");
            // Feedback opens no screen to check; the mail composer writes to the console, which
            // AppSession redirects into Printed.
            app.Run("tap Feedback");
            Assert.Contains("[mail] composes to feedback@agency.example\n[mail] subject: DalsaVo Feedback", app.Printed);
            // The signature lines are joined with CRLF, unlike the LF-separated screen text, so
            // the expected string keeps \r\n.
            Assert.Contains("Regards,\r\nSiti Aminah\r\nsiti@example.com\r\n0123456789", app.Printed);
        }

        [Fact]
        public void Logout_asks_first_then_clears_the_session()
        {
            using var app = new AppSession();
            app.Login("siti@example.com", "siti123");
            // Logout asks first, and No must keep the user's name on the Profile screen.
            app.Run("tap Logout");
            Assert.Contains("Are you sure to logout?", app.Screen);
            Assert.Contains("Siti Aminah", app.Run("tap No"));
            // Yes clears the session, so Profile shows the guest entries and the Home tab greets a
            // guest.
            app.Run("tap Logout", "tap Yes");
            Assert.Contains("[1] Login\n[2] About", app.Screen);
            Assert.Contains("Hello, Guest", app.Run("tab Home"));
        }
    }
}
