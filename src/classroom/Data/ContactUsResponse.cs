/*
 * Body of a contact reply; only a Message of "Ok" counts as success.
 */
namespace classroom.Data
{
    public class ContactUsResponse
    {
        public string Message { get; set; }
    }
}
