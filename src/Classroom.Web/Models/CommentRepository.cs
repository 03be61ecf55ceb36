/*
 * Adds one comment and saves it at once through its own database context.
 */
namespace Classroom.Models
{
    public class CommentRepository:ICommentRepository
    {
        private myDbEntities mde = new myDbEntities();

        public void SaveComment(Comment c)
        {
            mde.Comments.Add(c);
            mde.SaveChanges();
        }
    }
}
