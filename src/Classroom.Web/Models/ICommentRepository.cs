/*
 * Contract for adding comments, implemented by CommentRepository.
 */
namespace Classroom.Models
{
    public interface ICommentRepository
    {
        void SaveComment(Comment c);
    }
}
