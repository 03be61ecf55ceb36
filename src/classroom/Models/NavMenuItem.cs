/*
 * Plain menu entry holding an id, target URL and display text.
 */
namespace classroom.Models
{
    public class NavMenuItem
    {
        public string Id { get; set; }

        public string Url { get; set; }

        public string Text { get; set; }


        public NavMenuItem()
        {
        }
    }
}
