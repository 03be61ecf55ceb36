/*
 * Manages a user's request to join a class: saving it as pending, accepting, rejecting or leaving.
 */
using System.Collections.Generic;
using System.Linq;

namespace Classroom.Models
{
    public class StudentRepository:IStudentRepsoitory
    {
        private myDbEntities mde = new myDbEntities();

        public void saveStudent(Student s)
        {
            // Any Request value set by the caller is overwritten, so every new row starts as
            // pending.
            s.Request = "Pending";
            mde.Students.Add(s);
            mde.SaveChanges();
        }

        public void StudentDeleteClass(int Class_id, int Student_id)
        {
            // The user and the class are loaded first, so an unknown id for either throws before
            // the row is searched for.
            User u = mde.Users.First(x => x.Id == Student_id);
            Class c = mde.Classes.First(y => y.Id == Class_id);
            Student s = mde.Students.First(z => z.Class_Id == c.Id && z.Student_Id == u.Id);
            mde.Students.Remove(s);
            mde.SaveChanges();
        }

        public void acceptRequest(int class_id, int student_id)
        {
            Student s = mde.Students.First(st => st.Class_Id == class_id && st.Student_Id == student_id);
            s.Request = "Accepted";
            mde.SaveChanges();
        }

        public void rejectRequest(int class_id, int student_id)
        {
            // Rejection deletes the row instead of marking it.
            Student s = mde.Students.First(st => st.Class_Id == class_id && st.Student_Id == student_id);
            mde.Students.Remove(s);
            mde.SaveChanges();
        }
    }
}
