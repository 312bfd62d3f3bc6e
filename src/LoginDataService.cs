/*
 * Forwards DoLogin to the ILoginDataService passed to the constructor and returns its task
 * untouched, with the result or a LoginException inside the Outcome.
 */
using System.Threading.Tasks;

namespace meltetix
{
    public class LoginDataService
    {
        private ILoginDataService _loginService;
        public LoginDataService() { }
        public LoginDataService(ILoginDataService loginService)
        {
            _loginService = loginService;
        }

        public Task<Outcome<LoginModelResponse, LoginException>> DoLogin(LoginViewModel loginAuthModel)
        {
            return _loginService.DoLogin(loginAuthModel);
        }
    }
}
