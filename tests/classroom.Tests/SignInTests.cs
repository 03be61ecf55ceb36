/*
 * Tests of the sign-in flow, driven through the AppTest helpers. Each test calls Start, works the
 * controls with text commands such as "tap" or "switch", then checks the current page type and the
 * rendered text. Calling Start a second time in the same test checks what carries over to the next
 * start: whether the ID entry and the Stay signed in switch come back filled in or switched on.
 */
using Xunit;

namespace classroom.Tests
{
    public class SignInTests : AppTest
    {
        public SignInTests(PortalFixture portal) : base(portal)
        {
        }

        [Fact]
        public void App_starts_on_the_login_page_bound_to_its_view_model()
        {
            Start();

            // Assert.IsType requires the exact type, so a subclass of NavigationPage, LoginPage or
            // LoginViewModel would also fail here.
            var navigation = Assert.IsType<Xamarin.Forms.NavigationPage>(host.App.MainPage);
            var login = Assert.IsType<LoginPage>(navigation.CurrentPage);
            Assert.IsType<LoginViewModel>(login.BindingContext);
        }

        [Fact]
        public void Right_password_opens_the_portal_through_the_sign_on_page()
        {
            Start();

            SignIn();

            // Success is judged by two things: landing on WebContentsPage, and the web view's
            // address, which carries the program GUID in its query string.
            Page<WebContentsPage>();
            Shows("web view: https://portal.learning.example/Landing.aspx?ProgramGUID=6f1c2a90-3b7e-4d2f-9a51-0c8e7d4b2a11");
        }

        [Fact]
        public void Wrong_password_and_unknown_account_show_their_own_banner()
        {
            Start();

            SignIn(password: "wrong");
            Shows("label: Please try again.  Invalid account information.");

            // The second attempt runs right after the first banner, on the same page, so each
            // message is checked against its own cause; Page<LoginPage> then confirms that neither
            // failure navigated away.
            SignIn(id: "nobody");
            Shows("label: We're sorry, the email address that you have entered does not exist in our system.");
            Page<LoginPage>();
        }

        [Fact]
        public void Stay_signed_in_signs_in_at_the_next_start_until_it_is_switched_off()
        {
            Start();
            Do("switch Stay signed in = on");
            SignIn();

            Start();
            Page<WebContentsPage>();
            Shows("Landing.aspx");

            // Logging out from the more menu has to clear the stored sign-in, so the next Start
            // shows an empty ID and the switch off.
            Do("tap more", "tap Log Out");
            string screen = Start();
            Page<LoginPage>();
            Assert.Contains("entry \"ID\": \n", screen);
            Assert.Contains("switch \"Stay signed in\": off", screen);
        }

        [Fact]
        public void Credentials_are_not_stored_after_a_refused_sign_in()
        {
            Start();
            Do("switch Stay signed in = on");
            SignIn(password: "wrong");

            // After a refused sign-in, the next start shows an empty ID while the switch keeps its
            // on state.
            string screen = Start();

            Page<LoginPage>();
            Assert.Contains("entry \"ID\": \n", screen);
            Assert.Contains("switch \"Stay signed in\": on", screen);
        }
    }
}
