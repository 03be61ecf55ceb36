/*
 * Entity Framework context exposing one set per entity type the repositories use, reading its
 * connection from the configuration entry named myDbEntities.
 */
namespace Classroom.Models
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure;

    public class myDbEntities : DbContext
    {
        public myDbEntities()
            : base("name=myDbEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model must come from the mapping in the connection string; building it from
            // these classes stops with this exception.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<Class> Classes { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Status> Status { get; set; }
        public DbSet<Student> Students { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<TeacherData> TeacherDatas { get; set; }
        public DbSet<AssignmentPost> AssignmentPosts { get; set; }
        public DbSet<Assignment> Assignments { get; set; }
    }
}
