/*
 * Tests of the contact-us form reached from the login tutorial. Each test fills fields by their
 * labels and taps SUBMIT. It then checks one or more of these: the validation flags on the form's
 * view model, the error labels on screen, an alert printed by the phone, or the JSON the portal
 * logged under "[contact]".
 */
using classroom.Turorial;
using Xunit;

namespace classroom.Tests
{
    public class ContactUsTests : AppTest
    {
        public ContactUsTests(PortalFixture portal) : base(portal)
        {
        }

        string OpenContactUs(string apiUrl = null)
        {
            Start(apiUrl);
            // From the login help link, three swipes reach the tutorial page that holds the
            // contact button.
            return Do("tap How do I log in?", "swipe", "swipe", "swipe", "tap CONTACT US");
        }

        string FillValidForm() =>
            Do("type FIRST NAME = Ana", "type LAST NAME = Silva", "type EMAIL = ana.silva@school.example",
               "pick GRADE LEVEL = High School", "type ZIP/POSTAL CODE = 12345", "type SCHOOL INFORMATION = Central High");

        /// <summary>
        /// Reads the view model directly, so tests can check validation flags the screen may not
        /// show.
        /// </summary>
        ContactUsViewModel Form => (ContactUsViewModel)host.CurrentPage.BindingContext;

        [Fact]
        public void A_valid_form_is_sent_and_the_login_page_thanks()
        {
            OpenContactUs();
            FillValidForm();

            Do("tap SUBMIT");

            Page<LoginPage>();
            Shows("label: Thanks for contacting us!  A Brightpath team member will reach out shortly.");
            WaitFor(() => portal.Output.Contains("[contact]"));
            Assert.Contains("[contact] {\"FirstName\":\"Ana\"", portal.Output);
        }

        [Fact]
        public void A_failed_send_shows_the_submission_failed_alert_and_keeps_the_form()
        {
            // Loopback port 9 is given as the API address, so sending fails to connect.
            OpenContactUs("http://127.0.0.1:9/API/Mobile/");
            FillValidForm();

            Do("tap SUBMIT");

            WaitFor(() => Printed.Contains("[alert]"));
            Assert.Contains("[alert] Submission Failed: The Contact Us form was unable to be submitted.", Printed);
            Page<ContactUsPage>();
            // The typed first name is still in the view model after the failed send.
            Assert.Equal("Ana", Form.FirstName);
        }

        [Fact]
        public void Each_invalid_field_shows_its_own_error()
        {
            OpenContactUs();

            // Submitting the empty form must flag every required field at once.
            string screen = Do("tap SUBMIT");

            foreach (var error in new[] { "FirstName", "LastName", "Email", "GradeLevel", "School Information" })
                Assert.Contains("label: * Please Enter Your " + error, screen);
            // The ZIP error wording differs from the others, so it is checked on its own.
            Shows("label: * Please Enter A Valid ZIP/Postal Code");
            // The military field stays optional while its box is unchecked.
            Assert.DoesNotContain("Please Enter Your Military Affilation", screen);
        }

        [Fact]
        public void Postal_codes_are_us_or_canadian_and_emails_need_a_domain()
        {
            OpenContactUs();
            // Each pair is a typed code and whether it should pass. Codes pass as five digits with
            // an optional plus-four, or as the Canadian letter-digit pattern with or without a
            // space. Lower case and a leading D are refused.
            foreach (var (zip, valid) in new[] { ("12345", true), ("12345-6789", true), ("1234", false), ("K1A 0B1", true), ("K1A0B1", true), ("k1a 0b1", false), ("D1A 0B1", false) })
            {
                Do("type ZIP/POSTAL CODE = " + zip, "tap SUBMIT");
                // The rest of the form is blank, so only the ZIP flag is read, not the page that
                // follows.
                Assert.True(valid != Form.InvalidZip, zip);
            }
            // A leading space is accepted; a domain without a dot, or no domain at all, is
            // refused.
            foreach (var (email, valid) in new[] { ("ana@school.example", true), (" ana@school.example", true), ("ana@school", false), ("ana@", false) })
            {
                Do("type EMAIL = " + email, "tap SUBMIT");
                Assert.True(valid != Form.InvalidEmail, email);
            }
        }

        [Fact]
        public void Military_affiliation_is_required_only_when_checked()
        {
            OpenContactUs();
            FillValidForm();

            // Checking the box makes the affiliation required, so submit stays on the form.
            string screen = Do("check Check here if you are military-affiliated = on", "tap SUBMIT");
            Shows("label: * Please Enter Your Military Affilation");
            Page<ContactUsPage>();

            Do("pick MILITARY AFFILATION = U.S. Navy", "tap SUBMIT");
            Page<LoginPage>();
            WaitFor(() => portal.Output.Contains("U.S. Navy"));
            // The portal log must show the flag and the chosen value side by side in the sent
            // JSON.
            Assert.Contains("\"IsMilitaryAffiliated\":true,\"MilitaryAffiliation\":\"U.S. Navy\"", portal.Output);
        }
    }
}
