/*
 * Drives the teacher side of the classroom site end to end through real HTTP requests. Each test
 * signs up fresh users with unique names, so tests on the shared server never collide. State is
 * built through the same forms a person would use, by way of the WebTest helpers. Results are then
 * read back as HTML or file bytes, often through another user's browser, to check what that user
 * sees. Class ids are never known ahead and are scraped from the returned pages.
 */
using System.IO;
using System.Net;
using Xunit;

namespace Classroom.Web.Tests
{
    public class TeacherTests : WebTest
    {
        public TeacherTests(WebAppFixture app) : base(app)
        {
        }

        [Fact]
        public void A_class_is_created_with_its_cover_and_a_repeat_is_refused()
        {
            // The teacher is a fresh account, and its browser keeps the login cookie for every
            // later call.
            var teacher = SignUpAndLogIn(Unique("teacher"), "Teacher");
            string name = Unique("Art"), cover = Unique("cover") + ".png";

            int classId = CreateClass(teacher, name, "A1", cover);

            // The uploaded cover must land on disk in the web root's images folder under exactly
            // the file name that was sent.
            Assert.True(File.Exists(Path.Combine(WebAppFixture.WebRoot, "images", cover)));
            Assert.Contains("<img src=\"/images/" + cover + "\"", teacher.Get("/Classroom/ClassRoom/" + classId));
            // Posting the same name, code and teacher again must return the duplicate message
            // instead of creating a second class.
            string page = teacher.PostFile("/Teacher/CreateNewClass", cover, new byte[] { 1 }, ("Teacher_Id", UserId(teacher).ToString()), ("Name", name), ("ClassCode", "A1"));
            Assert.Contains("ALready Exist", page);
        }

        [Fact]
        public void A_class_is_edited()
        {
            var teacher = SignUpAndLogIn(Unique("teacher"), "Teacher");
            int classId = CreateClass(teacher, Unique("Art"), "A1");

            // UpdateClass answers with the class list, so the new name and code appear in the link
            // text at once.
            string page = teacher.Post("/Teacher/UpdateClass", ("Id", classId.ToString()), ("Name", "Sculpture"), ("ClassCode", "S2"));

            // The match covers the whole link plus the bracketed code, so a rename that dropped
            // the code would fail.
            Assert.Contains("<a href=\"/Classroom/ClassRoom/" + classId + "\">Sculpture</a> (S2)", page);
        }

        [Fact]
        public void Material_is_uploaded_and_downloaded_and_a_name_outside_its_folder_is_not_found()
        {
            // The student has already been accepted, so the class page and its material links are
            // open to them.
            var (teacher, student, name, classId) = ClassWithStudent(true);
            string file = Unique("notes") + ".txt";

            teacher.PostFile("/Teacher/UploadTeacherData", file, new byte[] { 7, 8, 9 }, ("Class_id", classId.ToString()), ("Name", "Week 1 notes"));

            // The href is HTML-encoded in the page, and turning &amp; back into & restores the
            // query string the server expects.
            string link = Find(student.Get("/Classroom/ClassRoom/" + classId), "href=\"([^\"]*)\">Week 1 notes").Replace("&amp;", "&");
            Assert.Equal(new byte[] { 7, 8, 9 }, student.Download(link));
            // A file name with a folder part must still be stored and served back through its own
            // link.
            teacher.PostFile("/Teacher/UploadTeacherData", "week2/" + file, new byte[] { 6 }, ("Class_id", classId.ToString()), ("Name", "Week 2 notes"));
            link = Find(student.Get("/Classroom/ClassRoom/" + classId), "href=\"([^\"]*)\">Week 2 notes").Replace("&amp;", "&");
            Assert.Equal(new byte[] { 6 }, student.Download(link));
            // A relative name that steps out of the class folder must answer 404 instead of
            // returning the file.
            Assert.Equal(HttpStatusCode.NotFound, student.Status("/Classroom/DownloadTeacherData?FileName=../Web.config&id=" + classId));
        }

        [Fact]
        public void Assignments_are_posted_submitted_listed_and_downloaded_each_with_its_own_file()
        {
            var (teacher, student, name, classId) = ClassWithStudent(true);
            var other = SignUpAndLogIn(Unique("other"), "Student", "Olga Other");
            // A second student joins with the same code, so both of them answer one assignment.
            Join(other, teacher, name, "M1", classId);

            // The deadline is sent in the yyyy-MM-ddTHH:mm shape of a datetime-local field.
            teacher.Post("/Classroom/AddAssignmentPost", ("Class_id", classId.ToString()), ("Name", "Lab report"), ("SubmissionTime", "2026-12-20T10:00"));
            string homework = student.Get("/Classroom/Homework/" + classId);
            Assert.Contains("Lab report (submit by", homework);
            string file = Unique("report") + ".txt";
            // Post_Id comes from the hidden field of the homework form, and both students reuse it
            // so both answer the same post.
            student.PostFile("/Classroom/UploadAssignment", file, new byte[] { 4, 5 }, ("Post_Id", Find(homework, "name=\"Post_Id\" value=\"(\\d+)\"")),
                ("Student_Id", UserId(student).ToString()), ("id", classId.ToString()), ("Name", "Lab report"));

            // The file name matches the first student's but the bytes differ, so the server must
            // keep the two uploads apart.
            other.PostFile("/Classroom/UploadAssignment", file, new byte[] { 6 }, ("Post_Id", Find(homework, "name=\"Post_Id\" value=\"(\\d+)\"")),
                ("Student_Id", UserId(other).ToString()), ("id", classId.ToString()), ("Name", "Lab report"));

            string list = teacher.Get("/Teacher/Assignments/" + classId);
            // The first student's link uses the bare file name as path, while the second's is read
            // from the list because it may differ.
            Assert.Contains("<li>Sam Student <a href=\"/Teacher/DownloadAssignment?path=" + file, list);
            // Getting bytes 4 and 5 back proves the first upload was not overwritten by the second
            // one.
            Assert.Equal(new byte[] { 4, 5 }, teacher.Download("/Teacher/DownloadAssignment?path=" + file + "&id=" + classId));
            string otherLink = Find(list, "<li>Olga Other <a href=\"([^\"]*)\"").Replace("&amp;", "&");
            Assert.Equal(new byte[] { 6 }, teacher.Download(otherLink));
        }

        [Fact]
        public void Deleting_a_class_takes_its_students_stream_material_and_assignments_with_it()
        {
            var (teacher, student, name, classId) = ClassWithStudent(true);
            // AddStatus returns the stream page, and the new status's id is scraped from it for
            // the comment.
            string stream = student.Post("/Classroom/AddStatus/" + classId, ("Class_Id", classId.ToString()), ("Student_Id", UserId(student).ToString()), ("Description", "Hi"));
            teacher.Post("/Classroom/AddComment", ("Class_Id", classId.ToString()), ("Status_Id", Find(stream, "name=\"Status_Id\" value=\"(\\d+)\"")), ("Student_Id", UserId(teacher).ToString()), ("Comments", "Hello"));
            teacher.PostFile("/Teacher/UploadTeacherData", Unique("map") + ".txt", new byte[] { 1 }, ("Class_id", classId.ToString()), ("Name", "Map"));
            teacher.Post("/Classroom/AddAssignmentPost", ("Class_id", classId.ToString()), ("Name", "Essay"), ("SubmissionTime", "2026-12-20T10:00"));

            // A student's delete request must leave the class in place, which the next line checks
            // from the teacher's side.
            student.Get("/Classroom/DeleteClass/" + classId);
            Assert.Contains(name, teacher.Get("/Classroom/Classes"));
            // The teacher's delete answers with the class list, which must no longer name the
            // class.
            string classes = teacher.Get("/Classroom/DeleteClass/" + classId);

            Assert.DoesNotContain(name, classes);
            Assert.DoesNotContain(name, student.Get("/Classroom/Classes"));
            // After deletion the class page shows the error page instead of any of its old
            // contents.
            Assert.Contains("Sorry, an error occurred", teacher.Get("/Classroom/ClassRoom/" + classId));
        }

        [Fact]
        public void Both_controllers_remove_a_student_from_a_class()
        {
            var teacher = SignUpAndLogIn(Unique("teacher"), "Teacher");
            var first = SignUpAndLogIn(Unique("first"), "Student", "First Student");
            var second = SignUpAndLogIn(Unique("second"), "Student", "Second Student");
            string name = Unique("Music");
            int classId = CreateClass(teacher, name, "U1");
            Join(first, teacher, name, "U1", classId);
            Join(second, teacher, name, "U1", classId);

            // The first student tries to remove the second, and the list below must still show the
            // second.
            first.Get("/Classroom/DeleteStudent?Student_id=" + UserId(second) + "&Class_id=" + classId);
            string mates = teacher.Get("/Teacher/DeleteStudent?Student_id=" + UserId(first) + "&Class_id=" + classId);
            Assert.DoesNotContain("First Student", mates);
            Assert.Contains("Second Student", mates);

            // The same removal through the Classroom controller must also drop the student from
            // the teacher's list.
            mates = teacher.Get("/Classroom/DeleteStudent?Student_id=" + UserId(second) + "&Class_id=" + classId);
            Assert.DoesNotContain("Second Student", mates);
        }
    }
}
