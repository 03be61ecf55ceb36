using System.Text.RegularExpressions;
using classroom.Turorial;
using Xunit;

namespace classroom.Tests
{
    public class TutorialTests : AppTest
    {
        public TutorialTests(PortalFixture portal) : base(portal)
        {
        }

        /// <summary>
        /// Regex.Escape makes "[mail]" match literally; unescaped, the brackets would form a
        /// character class. Matches don't overlap, so "aa" counts once in "aaa".
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void Password_recovery_mails_a_known_user_and_thanks_on_the_login_page()
        {
            Start();
            Do("tap Forgot your password?");
            Page<PasswordRecoverPage>();

            Do("type USERNAME or EMAIL = sam@learner.example", "tap RECOVER");

            Page<LoginPage>();
            Shows("label: Thanks!  You'll receive a password-recovery email shortly.");
            // The mail may show up after the page has already changed, so the test waits for it
            // before checking the recipient.
            WaitFor(() => portal.Output.Contains("[mail]"));
            Assert.Contains("[mail] to sam@learner.example", portal.Output);
        }

        [Fact]
        public void Password_recovery_with_an_empty_field_sends_nothing()
        {
            Start();
            // Output may already hold mails, so the test compares against this baseline rather
            // than zero.
            int mails = Count(portal.Output, "[mail]");

            Do("tap Forgot your password?", "tap RECOVER");

            Page<LoginPage>();
            Assert.DoesNotContain("Thanks!", host.Render());
            Assert.Equal(mails, Count(portal.Output, "[mail]"));
        }

        [Fact]
        public void Tutorial_has_four_pages_and_its_last_leads_to_login_find_out_how_and_contact_us()
        {
            Start();
            string screen = Do("tap How do I log in?");
            Assert.Contains("carousel page 1 of 4", screen);
            // Each swipe moves one page, so three swipes go from page 1 to page 4.
            screen = Do("swipe", "swipe", "swipe");
            Assert.Contains("carousel page 4 of 4", screen);

            Do("tap LOG IN NOW");
            Page<LoginPage>();

            // Each exit button leaves the carousel, so every branch reopens it and swipes to the
            // last page again.
            Do("tap How do I log in?", "swipe", "swipe", "swipe", "tap FIND OUT NOW");
            Page<FindOutHowPage>();
            Do("tap Return to login");
            Page<LoginPage>();

            Do("tap How do I log in?", "swipe", "swipe", "swipe", "tap CONTACT US");
            Page<ContactUsPage>();
        }
    }
}
