/*
 * A class run by the teacher in Teacher_Id, which students find by Name together with ClassCode.
 * The constructor starts all four collections as empty sets, so a new instance can be enumerated
 * or added to without null checks. Cover holds an image name saved under ~/images/.
 */
namespace Classroom.Models
{
    using System;
    using System.Collections.Generic;
    
    public class Class
    {
        public Class()
        {
            this.Status = new HashSet<Status>();
            this.Students = new HashSet<Student>();
            this.TeacherDatas = new HashSet<TeacherData>();
            this.AssignmentPosts = new HashSet<AssignmentPost>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public Nullable<int> Teacher_Id { get; set; }
        public string Cover { get; set; }
        public string ClassCode { get; set; }
    
        public virtual ICollection<Status> Status { get; set; }
        public virtual ICollection<Student> Students { get; set; }
        public virtual User User { get; set; }
        public virtual ICollection<TeacherData> TeacherDatas { get; set; }
        public virtual ICollection<AssignmentPost> AssignmentPosts { get; set; }
    }
}
