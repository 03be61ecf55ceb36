/*
 * Membership row linking a user to a class; Request is "Pending" until accepted, and rejecting the
 * request deletes the row.
 */
namespace Classroom.Models
{
    using System;
    
    public class Student
    {
        public int Id { get; set; }
        public Nullable<int> Student_Id { get; set; }
        public Nullable<int> Class_Id { get; set; }
        public string Request { get; set; }
    
        public virtual Class Class { get; set; }
        public virtual User User { get; set; }
    }
}
