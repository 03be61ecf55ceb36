/*
 * An assignment posted in a class, with an optional deadline. The constructor starts Assignments
 * as an empty set, so submissions can be added without a null check.
 */
namespace Classroom.Models
{
    using System;
    using System.Collections.Generic;
    
    public class AssignmentPost
    {
        public AssignmentPost()
        {
            this.Assignments = new HashSet<Assignment>();
        }
    
        public int Id { get; set; }
        public string Name { get; set; }
        public Nullable<int> Class_id { get; set; }
        public Nullable<System.DateTime> SubmissionTime { get; set; }
    
        public virtual Class Class { get; set; }
        public virtual ICollection<Assignment> Assignments { get; set; }
    }
}
