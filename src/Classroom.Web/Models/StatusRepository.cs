/*
 * Adds one status and saves it at once through its own database context.
 */
namespace Classroom.Models
{
    public class StatusRepository:IStatusRepositry
    {
        private myDbEntities mde = new myDbEntities();

        public void addStatus(Status s)
        {
            mde.Status.Add(s);
            mde.SaveChanges();
        }
    }
}
