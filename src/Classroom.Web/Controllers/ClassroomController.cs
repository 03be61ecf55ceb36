/*
 * Serves the main pages of the classroom site: sign-up and log-in, a user's class list, a class
 * stream with statuses, comments and assignment posts, joining and leaving classes, and file
 * upload and download. Repositories arrive through the constructor, and each action calls one or
 * two of them and then renders a view. Many actions render the ClassRoom view with the class
 * reloaded, so the change shows at once. Log-in stores the user, its id and its type in session,
 * and later actions read Session["User"] or Session["User_Id"], sending a visitor without them
 * back to /Classroom. Every file path goes through MapInsideFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Classroom.Models;

namespace Classroom.Controllers
{
    public class ClassroomController : Controller
    {

        private ICLassRoomRepository icr;
        private IClassRepository ic;
        private IStudentRepsoitory isr;
        private IStatusRepositry iss;
        private ICommentRepository icc;
        private ITeacher_AssignmentRepository ita;

        /// <summary>
        /// All six repositories come from the container through this constructor, and the
        /// controller creates none itself.
        /// </summary>
        public ClassroomController(ICLassRoomRepository icr1, IClassRepository ic1,IStudentRepsoitory isr1,IStatusRepositry iss1,ICommentRepository icc1,ITeacher_AssignmentRepository ita1)
        {
            icr = icr1;
            ic = ic1;
            isr = isr1;
            iss = iss1;
            icc = icc1;
            ita = ita1;
        }
        // GET: /Classroom/
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult LogIn()
        {
            return View();
        }
        public ActionResult SignUP()
        {
            return View();
        }
        public ActionResult ClassRoom(int id)
        {
            return View(ic.GetClass(id));
        }
        public ActionResult Classes()
        {
            // With no logged-in user the list cannot be built, so the visitor goes to the start
            // page. The cast unboxes the value ClassRoomLogIn stored from uu.Id.
            if (Session["User_Id"] == null)
                return Redirect("/Classroom");
            int id = (int)Session["User_Id"];
            User u=icr.getUser(id);
            
            return View(u);
        }
        public ActionResult ClassMates(int id)
        {
            return View(ic.GetClass(id));
        }

        public ActionResult AddClass(int id)
        {
            User uu = icr.getUser(id);
            return View(uu);
        }
        public ActionResult CreateClass()
        {
            return View();
        }
        public ActionResult Submission()
        {
            return View();
        }
        public ActionResult ClassRoomLogIn(User u)
        {
            
            User uu=icr.findUser(u.UserName, u.Password);
            // A null result counts as a failed log-in, and the log-in form is shown again with
            // ViewBag.Error set.
            if (uu == null)
            {
                ViewBag.Error = "Error";
               return View("LogIn");
            }
            // These session keys are what later actions test. Session["User"] is cast back to User
            // for the ownership checks.
            Session["User_Id"] = uu.Id;
            Session["User"] = uu;
            Session["Type"] = uu.Type;
            return View("Classes",uu);
        }

        [HttpPost]
        public ActionResult ClassRoomSignUp(User u)
        {
           bool ch= icr.checkUser(u);
            // A false result stops sign-up and redisplays the form with an error. The same call
            // answers CheckUserName.
            if (!ch)
            {
                ViewBag.Error = "Error";
                return View("SignUP");
            }
            // Each uploaded file is saved under ~/images/, and Picture ends up holding the name of
            // the last file in the loop. With no files, Picture keeps whatever the form bound.
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                u.Picture = SaveInsideFolder("~/images/", file);

            }
            icr.Save(u);
            return RedirectToAction("LogIn");
        }

        /// <summary>
        /// Joins a student to a class found by name and code. A missing class, an existing
        /// membership or any exception each return to AddClass with a message. Otherwise a Student
        /// row linking user and class is saved, and the message calls it a request.
        /// </summary>
        public ActionResult AddNewClass(int StudentId,string Name,string ClassCode)
        {
            try
            {
                Class c = ic.findClass(Name, ClassCode);
                if (c == null)
                {
                    ViewBag.error = "Class Not Found";
                    return View("AddClass", icr.getUser(StudentId));
                }
                if (ic.checkClass(c, StudentId))
                {
                    ViewBag.error = "Already Added";
                    return View("AddClass", icr.getUser(StudentId));
                }
                Student st = new Student();
                st.Student_Id = StudentId;
                st.Class_Id = c.Id;

                isr.saveStudent(st);
            }
            catch (Exception)
            {
                ViewBag.error = "Request Failed";
                return View("AddClass", icr.getUser(StudentId));
            }
            
            ViewBag.Message = "Request Sent!!!";
           
            return View("Classes", icr.getUser(StudentId));
        }
        public ActionResult AddStatus(Status s,int id)
        {
            // The status is bound from form fields, and id only picks which class to reload for
            // the view.
            iss.addStatus(s);
            return View("ClassRoom", ic.GetClass(id));
        }
        public ActionResult AddComment(Comment c,int Class_Id)
        {
            icc.SaveComment(c);
            return View("ClassRoom",ic.GetClass(Class_Id));
        }

        public ActionResult Stream(int id)
        {
            return View("ClassRoom", ic.GetClass(id));
        }
        public ActionResult Signout()
        {
            Session["User"] = null;
            Session["User_Id"] = null;
            return Redirect("/Classroom");
        }

        /// <summary>
        /// Only the teacher who owns the class can delete it, and anyone else just lands on
        /// Classes. Teacher_Id is nullable, so a class with no teacher never matches: null == 5 is
        /// false.
        /// </summary>
        public ActionResult DeleteClass(int id)
        {
          Class c= ic.GetClass(id);
          User u = (User)Session["User"];
          if (u != null && c.Teacher_Id == u.Id)
              ic.DeleteClass(c);
          return RedirectToAction("Classes");
        }

        public ActionResult StudentDeleteClass(int id)
        {
            User u = (User)Session["User"];
            if (u == null)
                return Redirect("/Classroom");
            // The arguments go class id first, then user id, the same order DeleteStudent uses.
            isr.StudentDeleteClass(id, u.Id);

            return RedirectToAction("Classes");
        }
        public ActionResult DeleteStatus(int Class_id,int status_id)
        {
            User u = (User)Session["User"];
            if (u == null)
                return Redirect("/Classroom");
            // The user's id goes to the repository with the status and class ids, and that call
            // decides which deletions it permits.
            ic.DeleteStatus(status_id, u.Id, Class_id);
            return View("ClassRoom", ic.GetClass(Class_id));
        }
        public ActionResult DeleteComment(int Class_id, int comment_id)
        {
            User u = (User)Session["User"];
            if (u == null)
                return Redirect("/Classroom");
            ic.DeleteComment(comment_id, u.Id);
            return View("ClassRoom", ic.GetClass(Class_id));
        }

        public ActionResult DeleteStudent(int Student_id, int Class_id)
        {
            User u = (User)Session["User"];
            // Same owner test as DeleteClass, so only the class's teacher can remove a student.
            // Others just see the list again.
            if (u != null && ic.GetClass(Class_id).Teacher_Id == u.Id)
                isr.StudentDeleteClass(Class_id, Student_id);
            return View("ClassMates", ic.GetClass(Class_id));
        }
        public ActionResult SearchClass(string Class)
        {
           List<Class> c= ic.getClasses(Class);
            return View(c);
        }
        /// <summary>
        /// Joins by the class id taken from a search result, so no name-and-code lookup is made
        /// here.
        /// </summary>
        public ActionResult AddSearchedClass(int Id)
        {
            User u = (User)Session["User"];
            if (u == null)
                return Redirect("/Classroom");
            Student s = new Student();
            s.Class_Id = Id;
            s.Student_Id = u.Id;
            isr.saveStudent(s);
            ViewBag.Message = "Request Sent!!!";
            return View("Classes", icr.getUser(u.Id)); 
        }

        public ActionResult Homework(int id)
        {
           Class c= ic.GetClass(id);
            return View(c);
        }
        public ActionResult AddAssignmentPost(AssignmentPost ap)
        {
            // Class_id is read before saving, and .Value throws InvalidOperationException if the
            // form sent no class id.
            int id = ap.Class_id.Value;
            ita.addAssignmentPost(ap);
            return View("ClassRoom",ic.GetClass(id));
        }
         [HttpPost]
        public ActionResult UploadAssignment(Assignment a,int id)
        {
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                // Submissions go to ~/Assignments/, the folder
                // TeacherController.DownloadAssignment reads from. Path holds the last file's
                // saved name.
                a.Path = SaveInsideFolder("~/Assignments/", file);
            }
            ita.AddAssignment(a);
            return View("ClassRoom",ic.GetClass(id));
        }
        public ActionResult EditProfile(int id)
        {
            User u = icr.getUser(id);
            return View(u);
        }

        public ActionResult UpdateProfile(User u)
        {
            User user = (User)Session["User"];
            // Users may update only their own profile: both a session user and matching ids are
            // required.
            if (user == null || user.Id != u.Id)
                return Redirect("/Classroom");
            icr.updateProfile(u);
            // The session copy is reloaded so that later pages and ownership checks see the new
            // data.
            Session["User"] = icr.getUser(u.Id);
            return RedirectToAction("Classes");
        }

        public ActionResult DownloadTeacherData(string FileName,int id)
        {
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + FileName);
            // TransmitFile streams the file from ~/TeacherData/. A name that leaves that folder
            // raises a 404 HttpException first, which the global HttpErrorPassThrough filter
            // answers with a 404 status.
            Response.TransmitFile(MapInsideFolder("~/TeacherData/", FileName));
            Response.End();
            return View(ic.GetClass(id));
        }

        private string MapInsideFolder(string folder, string fileName)
        {
            // Appending one separator after trimming makes the prefix test match whole folder
            // names, so a sibling such as Assignments2 does not pass for Assignments.
            string baseDir = Path.GetFullPath(Server.MapPath(folder)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseDir, fileName ?? string.Empty));
            // A name like ../web.config resolves above baseDir and fails the prefix test. An empty
            // or null name resolves to baseDir itself and fails the length test. Both give 404,
            // and the comparison ignores case.
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length == baseDir.Length)
                throw new HttpException(404, "Not Found");
            return full;
        }

        /// <summary>
        /// Saves an upload in the folder under its own file name, or under a new one where that name is taken; returns the name.
        /// </summary>
        private string SaveInsideFolder(string folder, HttpPostedFileBase file)
        {
            // GetFileName drops any directory part the browser sent, so docs/a.pdf becomes a.pdf.
            string name = Path.GetFileName(file.FileName);
            if (System.IO.File.Exists(MapInsideFolder(folder, name)))
                name = Guid.NewGuid().ToString("N") + "_" + name;
            file.SaveAs(MapInsideFolder(folder, name));
            return name;
        }

        public JsonResult CheckUserName(string UserName)
        {

            // The name is read from the request rather than the parameter, and checkUser's result
            // goes back as JSON true or false, allowed over GET.
            string userName = Request["UserName"].ToString();
            User u = new User();
            u.UserName = userName;
            bool ch = icr.checkUser(u);
            if (ch)
            {
                return Json(true, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(false, JsonRequestBehavior.AllowGet);
            }
        }
    }
}
