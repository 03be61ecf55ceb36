/*
 * Declares a parameterless login and password-reset contract, separate from IRestService.
 */
using System.Threading.Tasks;

namespace classroom.Data
{
    public interface ClassRoomRest
    {
        Task<LoginResponse> LoginAsync();
        Task PasswordRestAsync();
    }

}
