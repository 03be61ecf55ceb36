/*
 * Contract for the four HTTP calls the repository forwards; RestService implements it against the
 * portal API.
 */
using System.Threading.Tasks;

namespace classroom.Data
{
    public interface IRestService
    {
        Task<LoginResponse> LoginAsync(LoginPayload loginPayload);
        Task<bool> PasswordResetAsync(string userName);
        Task<bool> ContactUsAsync(ContactUsPayload contactUsPayload);
        Task<string> LaunchMeetingSpacesAsync(string formJSON);
    }
}
