/*
 * One login call; its outcome carries the server response or a LoginException.
 */
using System.Threading.Tasks;

namespace meltetix
{
    /**
     * Service of the login
     */
    public interface ILoginDataService
    {
        Task<Outcome<LoginModelResponse, LoginException>> DoLogin(LoginViewModel loginVm);
    }
}
