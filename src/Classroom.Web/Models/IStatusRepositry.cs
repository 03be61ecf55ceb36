/*
 * Contract for adding statuses, implemented by StatusRepository.
 */
namespace Classroom.Models
{
    public interface IStatusRepositry
    {
        void addStatus(Status s);
    }
}
