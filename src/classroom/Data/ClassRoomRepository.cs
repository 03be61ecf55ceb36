/*
 * Passes each login, password reset, contact and meeting-space request straight to the injected
 * IRestService and returns its task unchanged, so results and failure values come from that
 * service.
 */
using System.Threading.Tasks;

namespace classroom.Data
{
    public class ClassRoomRepository
    {
        /// <summary>
        /// Set once by the constructor and never checked, so a null service fails only when a
        /// method is called.
        /// </summary>
        IRestService restService;

        public ClassRoomRepository(IRestService restService)
        {
            this.restService = restService;
        }

        public Task<LoginResponse> LoginAsync(LoginPayload payload)
        {
            return restService.LoginAsync(payload);
        }
        public Task<bool> ResetPasswordAsync(string username)
        {
            return restService.PasswordResetAsync(username);
        }
        public Task<bool> ContactUsAsync(ContactUsPayload contactUsPayload)
        {
            return restService.ContactUsAsync(contactUsPayload);
        }
        public Task<string> LaunchMeetingSpacesAsync(string formJSON)
        {
            return restService.LaunchMeetingSpacesAsync(formJSON);
        }
    }
}
