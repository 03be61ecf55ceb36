/*
 * Adds teacher data, assignments and assignment posts, saving each at once through one database
 * context. Class deletion finds assignments by matching their Post_Id to a post's Id.
 */
namespace Classroom.Models
{
    public class Teacher_AssignmentRepository:ITeacher_AssignmentRepository
    {
        private myDbEntities mde = new myDbEntities();

        public void AddTeacherData(TeacherData td)
        {
            mde.TeacherDatas.Add(td);
            mde.SaveChanges();
        }

        public void AddAssignment(Assignment a)
        {
            mde.Assignments.Add(a);
            mde.SaveChanges();
        }

        public void addAssignmentPost(AssignmentPost ap)
        {
            mde.AssignmentPosts.Add(ap);
            mde.SaveChanges();
        }
    }
}
