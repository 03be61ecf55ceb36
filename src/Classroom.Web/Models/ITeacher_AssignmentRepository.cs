/*
 * Contract for adding teacher data, assignments and assignment posts, implemented by
 * Teacher_AssignmentRepository.
 */
namespace Classroom.Models
{
    public interface ITeacher_AssignmentRepository
    {
        void AddTeacherData(TeacherData td);

        void AddAssignment(Assignment a);

        void addAssignmentPost(AssignmentPost ap);
    }
}
