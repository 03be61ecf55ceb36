/*
 * Holds one student's submitted file for an assignment post. Path is the stored file name, and the
 * two nullable ids link to the post and the user.
 */
namespace Classroom.Models
{
    using System;
    
    public class Assignment
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Nullable<int> Post_Id { get; set; }
        public string Path { get; set; }
        public Nullable<int> Student_Id { get; set; }

        public virtual User User { get; set; }
        public virtual AssignmentPost AssignmentPost { get; set; }
    }
}
