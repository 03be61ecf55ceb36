/*
 * Contract for class storage, search, editing, deletion and membership checks, implemented by
 * ClassRepository.
 */
using System.Collections.Generic;

namespace Classroom.Models
{
    public interface IClassRepository
    {
        Class GetClass(int id);

        Class findClass(string ClassName, string CLassCode);

        void DeleteClass(Class c);
        /// <summary>
        /// The argument is a whole class, not an id; its Id selects the row to change.
        /// </summary>
        void EditClass(Class id);
        void DeleteStatus(int status_Id, int Student_Id, int Class_id);

        void DeleteComment(int comment_id, int Student_Id);

        List<Class> getClasses(string Name);

        void saveClass(Class c);
        bool checkClass(Class c,int id);
        bool checkNewClass(Class c, int teacher_Id);
    }
}
