using System.IO;
using Xunit;

namespace Classroom.Web.Tests
{
    public class AccountTests : WebTest
    {
        public AccountTests(WebAppFixture app) : base(app)
        {
        }

        [Fact]
        public void Sign_up_saves_the_picture_and_the_user_can_log_in()
        {
            string userName = Unique("tina");
            var browser = new Browser(app);

            browser.PostFile("/Classroom/ClassRoomSignUp", userName + ".png", new byte[] { 137, 80, 78, 71 },
                ("UserName", userName), ("Password", "secret"), ("Name", "Tina Teacher"), ("Type", "Teacher"));
            Assert.EndsWith("/Classroom/LogIn", browser.Location.AbsolutePath);
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(Path.Combine(WebAppFixture.WebRoot, "images", userName + ".png")));

            string page = browser.Post("/Classroom/ClassRoomLogIn", ("UserName", userName), ("Password", "secret"));
            Assert.Contains("Tina Teacher's classes", page);
            Assert.Contains("href=\"/Classroom/Signout\"", page);
        }

        [Fact]
        public void A_taken_user_name_is_refused_and_reported()
        {
            string userName = Unique("sam");
            SignUpAndLogIn(userName, "Student");
            var browser = new Browser(app);

            string page = browser.Post("/Classroom/ClassRoomSignUp", ("UserName", userName), ("Password", "other"), ("Name", "Other"), ("Type", "Student"));

            Assert.Contains("That user name is taken.", page);
            Assert.Equal("false", browser.Get("/Classroom/CheckUserName?UserName=" + userName));
            Assert.Equal("true", browser.Get("/Classroom/CheckUserName?UserName=" + Unique("free")));
        }

        [Fact]
        public void A_wrong_password_shows_the_error()
        {
            string userName = Unique("sam");
            SignUpAndLogIn(userName, "Student");

            string page = new Browser(app).Post("/Classroom/ClassRoomLogIn", ("UserName", userName), ("Password", "wrong"));

            Assert.Contains("Wrong user name or password.", page);
        }

        [Fact]
        public void Sign_out_returns_home_and_classes_then_redirect_there()
        {
            var browser = SignUpAndLogIn(Unique("sam"), "Student");

            string page = browser.Get("/Classroom/Signout");
            Assert.Equal("/Classroom", browser.Location.AbsolutePath);
            Assert.Contains("href=\"/Classroom/LogIn\"", page);

            browser.Get("/Classroom/Classes");
            Assert.Equal("/Classroom", browser.Location.AbsolutePath);
        }
    }
}
