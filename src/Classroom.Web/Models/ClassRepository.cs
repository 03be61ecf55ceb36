/*
 * Reads and changes classes and the rows tied to them through one database context per repository
 * object. Several lookups use First and throw InvalidOperationException on no match, while
 * findClass and checkNewClass turn that case into null or true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Classroom.Models
{
    public class ClassRepository:IClassRepository
    {
        private myDbEntities mde = new myDbEntities();
        public Class GetClass(int id)
        {
             return mde.Classes.First(c=>c.Id==id);
        }
        /// <summary>
        /// Any exception from the query, not only the empty case, yields null.
        /// </summary>
        public Class findClass(string CLassName, string ClassCode)
        {
            Class c = null;
            try
            {
                c = mde.Classes.First(cl => cl.Name.Equals(CLassName) && cl.ClassCode.Equals(ClassCode));
            }
            catch (Exception e)
            {
                return null;
            }
            return c;
        }
        /// <summary>
        /// Children are removed before the rows they refer to: comments then statuses, then student
        /// rows, then teacher data, then assignments then posts, and last the class. If no class
        /// has c.Id, every stage removes nothing and the final First throws.
        /// </summary>
        public void DeleteClass(Class c)
        {
            List<Class> classes = mde.Classes.Where(x => x.Id == c.Id).ToList();
            foreach (var clas in classes)
            {
                List<Status> stat = mde.Status.Where(y => y.Class_Id == clas.Id).ToList();
                foreach (Status s in stat)
                {
                    List<Comment> cm = mde.Comments.Where(z => z.Status_Id == s.Id).ToList();
                    foreach (Comment com in cm)
                    {
                        mde.Comments.Remove(com);
                    }
                    mde.Status.Remove(s);

                }
            }
            // Each stage commits on its own, so a failure in a later stage leaves the earlier
            // removals saved.
            mde.SaveChanges();
            foreach (var clas in classes)
            {
                List<Student> stu = mde.Students.Where(st => st.Class_Id == clas.Id).ToList();
                foreach (Student s in stu)
                {
                    mde.Students.Remove(s);
                }
            }
            mde.SaveChanges();
            foreach (var clas in classes)
            {
                List<TeacherData> tds = mde.TeacherDatas.Where(tea => tea.Class_Id == clas.Id).ToList();
                foreach (TeacherData td in tds)
                {
                    mde.TeacherDatas.Remove(td);
                }
            }
            mde.SaveChanges();
            foreach (var clas in classes)
            {
                List<AssignmentPost> DelAssignPost = mde.AssignmentPosts.Where(x => x.Class_id == clas.Id).ToList();
                foreach (var assig in DelAssignPost)
                {
                    List<Assignment> DelAssignments = mde.Assignments.Where(y => y.Post_Id == assig.Id).ToList();
                    foreach (var assignment in DelAssignments)
                    {
                        mde.Assignments.Remove(assignment);
                    }
                    mde.AssignmentPosts.Remove(assig);
                }
            }
            mde.SaveChanges();
            // Remove needs an entity tracked by this context, so the class is loaded here by id
            // rather than using the passed object.
            Class cl = mde.Classes.First(cs => cs.Id == c.Id);
            mde.Classes.Remove(cl);
            mde.SaveChanges();
        }
        /// <summary>
        /// The status must match all three ids; otherwise the list is empty and nothing changes.
        /// Its comments are removed before it.
        /// </summary>
        public void DeleteStatus(int status_Id, int Student_Id, int Class_id)
        {
            List<Status> stat = mde.Status.Where(x => x.Id == status_Id && x.Student_Id == Student_Id && x.Class_Id == Class_id).ToList();
            foreach (Status s in stat)
            {
                List<Comment> comm = mde.Comments.Where(z => z.Status_Id == s.Id).ToList();
                foreach (Comment u in comm)
                {
                    mde.Comments.Remove(u);
                }
                mde.Status.Remove(s);
            }
            mde.SaveChanges();

        }
        /// <summary>
        /// Throws InvalidOperationException unless the comment exists and carries this Student_Id.
        /// </summary>
        public void DeleteComment(int comment_id, int Student_Id)
        {
            Comment c = mde.Comments.First(x => x.Id == comment_id && x.Student_Id == Student_Id);
            mde.Comments.Remove(c);
            mde.SaveChanges();
        }
        /// <summary>
        /// Substring match on Name or ClassCode: "bio" finds a class named "intro bio" and one
        /// coded "bio2".
        /// </summary>
        public List<Class> getClasses(string Name)
        {
            List<Class> classes = mde.Classes.Where(x => x.Name.Contains(Name) || x.ClassCode.Contains(Name)).ToList();
                return classes;
        }
        /// <summary>
        /// Only Name and ClassCode are copied; an unknown id throws.
        /// </summary>
        public void EditClass(Class clas)
        {
            Class c = mde.Classes.First(cl => cl.Id == clas.Id);
            c.Name = clas.Name;
            c.ClassCode = clas.ClassCode;
            mde.SaveChanges();

        }

        public void saveClass(Class c)
        {
            mde.Classes.Add(c);
            mde.SaveChanges();
        }

        /// <summary>
        /// True when the user has a student row for class c, whatever its Request value; an unknown
        /// user id throws.
        /// </summary>
        public bool checkClass(Class c, int id)
        {
            User u = mde.Users.First(x => x.Id == id);
            bool flag = false;
            foreach (var s in u.Students)
            {
                if (s.Class_Id == c.Id && s.Class_Id!=null)
                {
                    flag = true;
                    break;
                }

            }
            if (!flag)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when this teacher has no class with the same Name and ClassCode; a second
        /// "Math"/"M1" by the same teacher gives false, the same pair by another teacher gives
        /// true.
        /// </summary>
        public bool checkNewClass(Class c, int teacher_Id)
        {
            try
            {
                mde.Classes.First(x => x.Name == c.Name && x.ClassCode == c.ClassCode && x.Teacher_Id == teacher_Id);
            }
            catch (InvalidOperationException)
            {
                return true;
            }
            return false;
        }
    }
}
