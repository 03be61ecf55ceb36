/*
 * Contract for class join requests: saving, accepting, rejecting and leaving, implemented by
 * StudentRepository.
 */
namespace Classroom.Models
{
    public interface IStudentRepsoitory
    {
        void saveStudent(Student s);
        void StudentDeleteClass(int Class_id, int Student_id);
        void acceptRequest(int class_id, int student_id);
        void rejectRequest(int class_id, int student_id);
    }
}
