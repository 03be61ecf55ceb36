/*
 * Comment row whose nullable Status_Id ties it to a status, so status and class deletion can find
 * it and remove it first.
 */
namespace Classroom.Models
{
    using System;
    
    public class Comment
    {
        public int Id { get; set; }
        public string Comments { get; set; }
        public Nullable<int> Status_Id { get; set; }
        public Nullable<int> Student_Id { get; set; }
    
        public virtual Status Status { get; set; }
        public virtual User User { get; set; }
    }
}
