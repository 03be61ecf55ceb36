using Xunit;

namespace Classroom.Web.Tests
{
    public class ClassTests : WebTest
    {
        public ClassTests(WebAppFixture app) : base(app)
        {
        }

        [Fact]
        public void Joining_by_name_and_code_sends_a_request_once()
        {
            var (teacher, student, name, classId) = ClassWithStudent(false);
            string id = UserId(student).ToString();

            Assert.Contains("Class Not Found", student.Post("/Classroom/AddNewClass", ("StudentId", id), ("Name", name), ("ClassCode", "wrong")));
            string page = student.Post("/Classroom/AddNewClass", ("StudentId", id), ("Name", name), ("ClassCode", "M1"));
            Assert.Contains("Request Sent!!!", page);
            Assert.Matches(name + @"\s+\(Pending\)", page);
            Assert.DoesNotContain("/Classroom/ClassRoom/" + classId, page);
            Assert.Contains("Already Added", student.Post("/Classroom/AddNewClass", ("StudentId", id), ("Name", name), ("ClassCode", "M1")));
        }

        [Fact]
        public void Search_finds_a_class_by_name_or_code_and_requests_it()
        {
            var (teacher, student, name, classId) = ClassWithStudent(false);

            string found = student.Get("/Classroom/SearchClass?Class=" + name.Substring(4));
            Assert.Contains("/Classroom/AddSearchedClass?Id=" + classId, found);

            string page = student.Get("/Classroom/AddSearchedClass?Id=" + classId);
            Assert.Contains("Request Sent!!!", page);
            Assert.Contains("(Pending)", page);
        }

        [Fact]
        public void Teacher_accepts_and_rejects_join_requests()
        {
            var (teacher, student, name, classId) = ClassWithStudent(false);
            var other = SignUpAndLogIn(Unique("other"), "Student", "Olga Other");
            student.Get("/Classroom/AddSearchedClass?Id=" + classId);
            other.Get("/Classroom/AddSearchedClass?Id=" + classId);
            string stream = teacher.Get("/Classroom/ClassRoom/" + classId);
            Assert.Contains("Sam Student <a href=\"/Teacher/Add/" + classId + "?S_id=" + UserId(student), stream);
            student.Get("/Teacher/Add/" + classId + "?S_id=" + UserId(student));
            Assert.Matches(name + @"\s+\(Pending\)", student.Get("/Classroom/Classes"));

            teacher.Get("/Teacher/Add/" + classId + "?S_id=" + UserId(student));
            teacher.Get("/Teacher/Delete/" + classId + "?S_id=" + UserId(other));

            Assert.Matches("<a href=\"/Classroom/ClassRoom/" + classId + "\">" + name + @"</a>\s+\(Accepted\)", student.Get("/Classroom/Classes"));
            Assert.DoesNotContain(name, other.Get("/Classroom/Classes"));
            Assert.DoesNotContain("Accept</a>", teacher.Get("/Classroom/ClassRoom/" + classId));
        }

        [Fact]
        public void A_student_leaves_a_class()
        {
            var (teacher, student, name, classId) = ClassWithStudent(true);

            string page = student.Get("/Classroom/StudentDeleteClass/" + classId);

            Assert.EndsWith("/Classroom/Classes", student.Location.AbsolutePath);
            Assert.DoesNotContain(name, page);
        }

        [Fact]
        public void Statuses_and_comments_appear_on_the_stream_and_are_deleted()
        {
            var (teacher, student, name, classId) = ClassWithStudent(true);

            string stream = student.Post("/Classroom/AddStatus/" + classId, ("Class_Id", classId.ToString()), ("Student_Id", UserId(student).ToString()), ("Description", "Who has the notes?"));
            Assert.Contains("<b>Sam Student</b>: Who has the notes?", stream);
            string statusId = Find(stream, "name=\"Status_Id\" value=\"(\\d+)\"");
            stream = teacher.Post("/Classroom/AddComment", ("Class_Id", classId.ToString()), ("Status_Id", statusId), ("Student_Id", UserId(teacher).ToString()), ("Comments", "In the material"));
            Assert.Contains("Ms Teacher: In the material", stream);

            string commentId = Find(stream, "comment_id=(\\d+)");
            Assert.DoesNotContain("comment_id=", student.Get("/Classroom/ClassRoom/" + classId));
            student.Get("/Classroom/DeleteComment?Class_id=" + classId + "&comment_id=" + commentId);
            Assert.Contains("In the material", teacher.Get("/Classroom/ClassRoom/" + classId));
            stream = teacher.Get("/Classroom/DeleteComment?Class_id=" + classId + "&comment_id=" + commentId);
            Assert.DoesNotContain("In the material", stream);
            Assert.Contains("Who has the notes?", stream);

            stream = student.Get("/Classroom/DeleteStatus?Class_id=" + classId + "&status_id=" + statusId);
            Assert.DoesNotContain("Who has the notes?", stream);
        }

        [Fact]
        public void Class_mates_lists_accepted_students_and_the_teacher_removes_one()
        {
            var (teacher, student, name, classId) = ClassWithStudent(true);
            string removeLink = "/Teacher/DeleteStudent?Student_id=" + UserId(student) + "&amp;Class_id=" + classId;

            Assert.DoesNotContain(removeLink, student.Get("/Classroom/ClassMates/" + classId));
            string mates = teacher.Get("/Classroom/ClassMates/" + classId);
            Assert.Contains("Sam Student", mates);
            Assert.Contains(removeLink, mates);

            mates = teacher.Get(removeLink.Replace("&amp;", "&"));

            Assert.DoesNotContain("Sam Student", mates);
            Assert.DoesNotContain(name, student.Get("/Classroom/Classes"));
        }

        [Fact]
        public void Editing_the_profile_changes_the_name_and_the_next_login_takes_the_new_password()
        {
            string userName = Unique("sam");
            var browser = SignUpAndLogIn(userName, "Student");
            var other = SignUpAndLogIn(Unique("olga"), "Student", "Olga Other");

            browser.Post("/Classroom/UpdateProfile", ("Id", UserId(other).ToString()), ("Name", "Samuel"), ("Password", "newer"));
            Assert.Contains("Olga Other's classes", other.Get("/Classroom/Classes"));
            browser.Post("/Classroom/UpdateProfile", ("Id", UserId(browser).ToString()), ("Name", "Samuel"), ("Password", "newer"));
            browser.Get("/Classroom/Signout");

            Assert.Contains("Wrong user name or password.", browser.Post("/Classroom/ClassRoomLogIn", ("UserName", userName), ("Password", "secret")));
            Assert.Contains("Samuel's classes", browser.Post("/Classroom/ClassRoomLogIn", ("UserName", userName), ("Password", "newer")));
        }
    }
}
