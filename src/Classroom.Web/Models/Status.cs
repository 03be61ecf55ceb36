/*
 * A user's status post in a class, with its comments.
 */
using System;
using System.Collections.Generic;

namespace Classroom.Models
{
    public class Status
    {
        /// <summary>
        /// Starts Comments as an empty set so comments can be added to a new status without a null
        /// check.
        /// </summary>
        public Status()
        {
            this.Comments = new HashSet<Comment>();
        }
        public int Id { get; set; }
        public string Description { get; set; }
        public Nullable<int> Class_Id { get; set; }
        public Nullable<int> Student_Id { get; set; }
        public virtual Class Class { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual User User { get; set; }
    }
}
