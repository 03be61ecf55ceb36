/*
 * Account entity holding a user name, password, name, type and picture, with the classes,
 * comments, statuses, student rows and assignments linked to it.
 */
namespace Classroom.Models
{
    using System;
    using System.Collections.Generic;
    
    public class User
    {
        /// <summary>
        /// All five collections start empty so new users can have related rows added without null
        /// checks.
        /// </summary>
        public User()
        {
            this.Classes = new HashSet<Class>();
            this.Comments = new HashSet<Comment>();
            this.Status = new HashSet<Status>();
            this.Students = new HashSet<Student>();
            this.Assignments = new HashSet<Assignment>();
        }
    
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Picture { get; set; }
    
        public virtual ICollection<Class> Classes { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<Status> Status { get; set; }
        public virtual ICollection<Student> Students { get; set; }
        public virtual ICollection<Assignment> Assignments { get; set; }
    }
}
