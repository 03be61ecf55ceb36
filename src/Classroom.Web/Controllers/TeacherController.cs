/*
 * Handles the teacher side of a class: creating and editing classes, uploading course files,
 * accepting or rejecting join requests, removing students and downloading submitted assignments.
 * It takes the same six repositories through its constructor. Owner-checked actions compare the
 * session user's id with the class's Teacher_Id before calling a repository. Its MapInsideFolder
 * and SaveInsideFolder work as in ClassroomController, keeping file reads and writes inside
 * ~/images/, ~/TeacherData/ or ~/Assignments/.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Classroom.Models;

namespace Classroom.Controllers
{
    public class TeacherController : Controller
    {

        private ICLassRoomRepository icr;
        private IClassRepository ic;
        private IStudentRepsoitory isr;
        private IStatusRepositry iss;
        private ICommentRepository icc;
        private ITeacher_AssignmentRepository ita;
        public TeacherController(ICLassRoomRepository icr1, IClassRepository ic1, IStudentRepsoitory isr1, IStatusRepositry iss1, ICommentRepository icc1, ITeacher_AssignmentRepository ita1)
        {
            icr = icr1;
            ic = ic1;
            isr = isr1;
            iss = iss1;
            icc = icc1;
            ita = ita1;
        }

        public ActionResult CreateClass(int id)
        {
            User u = icr.getUser(id);
            return View(u);
        }

        public ActionResult Assignments(int id)
        {
           Class c= ic.GetClass(id);
            return View(c);
        }
        [HttpPost]
        public ActionResult CreateNewClass(Class c)
        {
            User u = (User)Session["User"];
            if (u == null)
                return Redirect("/Classroom");
            // A false result means the class cannot be created for this teacher, and the form
            // comes back with an error.
            if (!ic.checkNewClass(c, u.Id))
            {
                ViewBag.Error = "ALready Exist";
                return View("CreateClass", icr.getUser(u.Id));
            }
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                // The cover image is saved under ~/images/, and Cover keeps the last file's name.
                c.Cover = SaveInsideFolder("~/images/", file);

            }
            ic.saveClass(c);
            return RedirectToAction("Classes", "Classroom");
        }
        public ActionResult Save(int id)
        {
            User u = icr.getUser(id);
            return View("CreateClass", u);
        }
        public ActionResult UploadData(int id)
        {
            Class c = ic.GetClass(id);
            return View(c);
        }

        [HttpPost]
        public ActionResult UploadTeacherData(TeacherData td,int Class_id)
        {
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFileBase file = Request.Files[i];
                // Course files go to ~/TeacherData/, the folder
                // ClassroomController.DownloadTeacherData reads from.
                td.Path = SaveInsideFolder("~/TeacherData/", file);
            }
            ita.AddTeacherData(td);
            return RedirectToAction("Classes", "Classroom");
        }

        public ActionResult DeleteStudent(int Student_id, int Class_id)
        {
            User u = (User)Session["User"];
            if (u != null && ic.GetClass(Class_id).Teacher_Id == u.Id)
                isr.StudentDeleteClass(Class_id, Student_id);
            // The view is named by full path because it lives in the Classroom views folder, not
            // this controller's.
            return View("~/Views/Classroom/ClassMates.cshtml", ic.GetClass(Class_id));
        }

        public ActionResult EditClass(int id)
        {
            Class c= ic.GetClass(id);
            return View(c);
        }

        public ActionResult UpdateClass(Class c)
        {
            ic.EditClass(c);
            return Redirect("/Classroom/Classes");
        }
        public ActionResult DownloadAssignment(string path,int id)
        {
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment;filename=" + path);
            // path is the stored name from UploadAssignment. Names leaving ~/Assignments/ or
            // naming nothing raise a 404 HttpException.
            Response.TransmitFile(MapInsideFolder("~/Assignments/", path));
            Response.End();
            return View("Assignmet",ic.GetClass(id));
        }

        private string MapInsideFolder(string folder, string fileName)
        {
            // Same containment rule as in ClassroomController: any name resolving outside the
            // folder, or to the folder itself, throws a 404.
            string baseDir = Path.GetFullPath(Server.MapPath(folder)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(baseDir, fileName ?? string.Empty));
            if (!full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || full.Length == baseDir.Length)
                throw new HttpException(404, "Not Found");
            return full;
        }

        /// <summary>
        /// Saves an upload in the folder under its own file name, or under a new one where that name is taken; returns the name.
        /// </summary>
        private string SaveInsideFolder(string folder, HttpPostedFileBase file)
        {
            string name = Path.GetFileName(file.FileName);
            if (System.IO.File.Exists(MapInsideFolder(folder, name)))
                name = Guid.NewGuid().ToString("N") + "_" + name;
            file.SaveAs(MapInsideFolder(folder, name));
            return name;
        }
        public ActionResult Add(int id,int S_id)
        {
            User u = (User)Session["User"];
            // Only the class's teacher may accept a request, and either way the browser returns to
            // the class page with id in the query string.
            if (u != null && ic.GetClass(id).Teacher_Id == u.Id)
                isr.acceptRequest(id, S_id);
            return Redirect("/Classroom/ClassRoom?id=" + id);
        }
        public ActionResult Delete(int id, int S_id)
        {
            User u = (User)Session["User"];
            // The same owner test guards rejection as acceptance.
            if (u != null && ic.GetClass(id).Teacher_Id == u.Id)
                isr.rejectRequest(id, S_id);
            return Redirect("/Classroom/ClassRoom?id=" + id);
        }
    }
}
