/*
 * Row with a Name and a Path tied to a class, removed by class deletion.
 */
namespace Classroom.Models
{
    using System;
    
    public class TeacherData
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Nullable<int> Class_Id { get; set; }
        public string Path { get; set; }
    
        public virtual Class Class { get; set; }
    }
}
