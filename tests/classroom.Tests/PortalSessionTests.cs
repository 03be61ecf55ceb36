/*
 * Tests of the signed-in portal screen. After login the app shows a web view with a tab bar and a
 * "more" menu of account pages, built from the portal's site items. Tests tap tabs and menu
 * entries and follow links inside the web view. They also open app links carrying tokens fetched
 * from the portal's AppLink endpoint. Results are read from the rendered screen text, from the
 * WebContentsViewModel's URL lists, and from lines the phone prints for permissions and external
 * browser launches.
 */
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace classroom.Tests
{
    public class PortalSessionTests : AppTest
    {
        /// <summary>
        /// Base address of every portal page URL the tests expect in the web view.
        /// </summary>
        const string Portal = "https://portal.learning.example/";
        /// <summary>
        /// sam's program id, which home and get-a-tutor URLs are expected to carry.
        /// </summary>
        const string SamGuid = "6f1c2a90-3b7e-4d2f-9a51-0c8e7d4b2a11";

        public PortalSessionTests(PortalFixture portal) : base(portal)
        {
        }

        WebContentsViewModel Session => (WebContentsViewModel)host.CurrentPage.BindingContext;

        /// <summary>
        /// Asks the portal for an app link for the user; a negative expiresIn gives a token that
        /// has already expired.
        /// </summary>
        string AppLink(string user, int expiresIn = 300) =>
            new HttpClient().GetStringAsync(portal.Address + "/API/Lms/AppLink?username=" + user + "&expiresIn=" + expiresIn).Result.Trim();

        /// <summary>
        /// Signing in is done once the home tab shows as selected, which means the portal page has
        /// loaded.
        /// </summary>
        void SignedIn(string id = "sam", string password = "classroom1")
        {
            Start();
            SignIn(id, password);
            Page<WebContentsPage>();
            Shows("tab [home] house_fill.png (selected)");
        }

        [Fact]
        public void Tabs_and_menu_switch_pages_and_log_out_returns_to_an_empty_login()
        {
            SignedIn();
            string screen = host.Render();
            foreach (var tab in new[] { "gettutor", "scheduledSessions", "documentreview", "more" })
                Assert.Contains("tab [" + tab + "]", screen);
            // Signing in checks camera permission, and the phone prints that check.
            Assert.Contains("[permissions] Camera checked", Printed);

            Do("tap scheduledSessions");
            Shows("web view: " + Portal + "account/Schedule.aspx");
            // Selection swaps icons: the chosen tab gets its filled icon and the others turn gray.
            Assert.Contains("tab [scheduledSessions] calendar3.png (selected)", host.Render());
            Assert.Contains("tab [home] house_fill_gray.png", host.Render());

            screen = Do("tap more");
            Assert.Contains("tab [more] x.png (selected)", screen);
            Assert.Contains("tappable <Take a Practice Quiz>", screen);
            // Tapping more a second time closes the menu, so Log Out is no longer shown.
            screen = Do("tap more");
            Assert.DoesNotContain("tappable <Log Out>", screen);

            Do("tap more", "tap My Locker");
            Shows("web view: " + Portal + "account/locker.aspx");
            // Choosing a page from the menu also closes the menu.
            Assert.DoesNotContain("tappable <Log Out>", host.Render());

            Do("tap more", "tap Log Out");
            var login = Page<LoginPage>();
            var viewModel = (LoginViewModel)login.BindingContext;
            // After logging out, auto-login is off and both fields are empty, so the next start
            // does not sign in on its own.
            Assert.False(viewModel.AutoLogin);
            Assert.Equal("", viewModel.ID);
            Assert.Equal("", viewModel.Password);
        }

        [Fact]
        public void Fewer_than_four_site_items_give_fewer_tabs_and_menu_items_numbered_after_the_account_pages()
        {
            // lee has fewer than four site items, so fewer tabs appear and the rest go to the
            // menu.
            SignedIn("lee", "tutor-me");

            string screen = Do("tap more");
            Assert.Equal(4, screen.Split('\n').Count(line => line.Contains("tab [")));
            // Menu order: the four account pages first, then the site items that did not fit as
            // tabs.
            Assert.Equal(new[] { Portal + "account/Sessions.aspx", Portal + "account/favorites.aspx", Portal + "account/locker.aspx",
                Portal + "account/settings.aspx", Portal + "Landing.aspx?ProgramGUID=0b7d4e21-8c3a-4f6e-b2d9-5a1f3c7e9d40",
                Portal + "?ProgramGUID=0b7d4e21-8c3a-4f6e-b2d9-5a1f3c7e9d40", Portal + "account/quiz.aspx" }, Session.MenuUrls);

            Do("tap Take a Practice Quiz");
            Shows("web view: " + Portal + "account/quiz.aspx");
            // Opening the quiz from the menu marks the quiz tab as selected.
            Assert.Contains("tab [quiz] pencil_square.png (selected)", host.Render());
        }

        [Fact]
        public void Program_guid_is_added_only_to_home_and_get_a_tutor_whose_tab_then_still_lights()
        {
            SignedIn();

            // Only the first two URLs carry the program guid; the fifth tab, more, has no URL.
            Assert.Equal(new[] { Portal + "Landing.aspx?ProgramGUID=" + SamGuid, Portal + "?ProgramGUID=" + SamGuid,
                Portal + "account/Schedule.aspx", Portal + "AsyncPresession.aspx", null }, Session.TabUrls);

            Do("tap gettutor");
            // With the guid appended, the get-a-tutor tab is still matched as the selected one.
            Shows("web view: " + Portal + "?ProgramGUID=" + SamGuid);
            Assert.Contains("tab [gettutor] chat.png (selected)", host.Render());
            Assert.Contains("tab [home] house_fill_gray.png", host.Render());
        }

        [Fact]
        public void Classroom_links_are_rerouted_through_sign_on_and_hide_the_tab_bar_and_launches_open_outside()
        {
            SignedIn();

            // A classroom link goes to the classroom host's session page and hides the tab bar.
            Do("follow Join your classroom session");
            Shows("web view: https://classroom.learning.example/classroom/html5/session.aspx");
            Assert.False(Session.TabBarIsVisible);
            Assert.DoesNotContain("tab [", host.Render());

            Do("follow Leave the classroom");
            Shows("tab [home]");
            Assert.True(Session.TabBarIsVisible);

            // A launch link opens in the external browser, while the web view stays on the landing
            // page.
            Do("follow Launch your class");
            WaitFor(() => Printed.Contains("[browser]"));
            Assert.Contains("[browser] External: " + Portal + "launch/lti?context_id=ctx-library-12&user_id=1001", Printed);
            // The trailing newline makes sure the web view's URL ends there, with no query.
            Assert.Contains("web view: " + Portal + "Landing.aspx\n", host.Render());
        }

        [Fact]
        public void A_blank_page_goes_to_the_portal_home_with_the_program_guid()
        {
            SignedIn();

            Do("follow Blank page");

            // Here the query key is written ProgramGuid, unlike the ProgramGUID on the tab URLs.
            Shows("web view: " + Portal + "Default.aspx?ProgramGuid=" + SamGuid);
        }

        [Fact]
        public void An_app_link_with_a_signed_token_opens_the_portal_and_back_leaves_it()
        {
            Start();

            // The token in the link signs lee in without the login form.
            Do("link " + AppLink("lee"));

            Page<WebContentsPage>();
            Shows("web view: " + Portal + "Landing.aspx?ProgramGUID=0b7d4e21-8c3a-4f6e-b2d9-5a1f3c7e9d40");
            // The first back stays on the portal page, and the second one leaves for login.
            Do("back");
            Assert.IsType<WebContentsPage>(host.CurrentPage);
            Do("back");
            Page<LoginPage>();
        }

        [Fact]
        public void Expired_wrongly_signed_and_malformed_tokens_are_refused()
        {
            Start();

            Do("link " + AppLink("lee", -60));
            string link = AppLink("lee");
            // Swaps the link's last two characters for two different ones, breaking the signature
            // while keeping the token's shape.
            Do("link " + link.Substring(0, link.Length - 2) + (link.EndsWith("A") ? "BB" : "AA"));
            // Keeps everything up to "token=" and replaces the token with text that is not one.
            Do("link " + link.Substring(0, link.IndexOf("token=") + 6) + "not-a-token");

            Assert.Contains("Token has expired", Printed);
            Assert.Contains("Token has invalid signature", Printed);
            Assert.Contains("Token is malformed", Printed);
            // None of the three links gets past the login page.
            Assert.IsType<LoginPage>(host.CurrentPage);
        }

        [Fact]
        public void Meeting_spaces_page_hands_its_form_to_the_app_which_opens_the_result_outside()
        {
            SignedIn();

            Do("tap more", "tap Join Meeting Spaces");

            WaitFor(() => Printed.Contains("[browser]"));
            // The first printed browser line is the page the meeting form produced.
            string opened = Printed.Split('\n').First(line => line.StartsWith("[browser]"));
            Assert.StartsWith("[browser] External: data:text/html,", opened);
            // The data URL is percent-encoded, so it is unescaped before looking for the heading.
            Assert.Contains("<h1>Meeting space ctx-library-12 for Sam</h1>", Uri.UnescapeDataString(opened));
        }
    }
}
