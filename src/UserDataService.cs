/*
 * Forwards employee, user, device-data, check-list, report and slept-out calls to the
 * IUserDataService given at construction and returns each task unchanged. Nothing is caught or
 * cached here, so results and errors arrive in the Outcome the source builds. With UserRemote
 * behind it, each call becomes one authorized POST.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace meltetix
{
    /// <summary>
    /// Clase che svolge da ponte tra il client e le chiamate https (Remote)
    /// </summary>
    public class UserDataService
    {
        private IUserDataService _userService;
        /// <summary>
        /// Sets no source. The methods below dereference _userService, so they need an instance
        /// built with the service constructor.
        /// </summary>
        public UserDataService() { }
        public UserDataService(IUserDataService userService)
        {
            _userService = userService;
        }

        public Task<Outcome<EmployeeModel, EmployeeException>> DoGetEmployeeData()
        {
            return _userService.DoGetEmployeeData();
        }

        public Task<Outcome<List<EmployeeModel>, EmployeeException>> DoGetAllEmployeeData()
        {
            return _userService.DoGetAllEmployeeData();
        }

        public Task<Outcome<LoginModelResponse, LoginException>> DoGetUserData(int userId)
        {
            return _userService.DoGetUserData(userId);
        }

        public Task<Outcome<DeviceDataUpdateResponse, EmployeeException>> UpdateUserDeviceData(DeviceDataModel model)
        {
            return _userService.UpdateUserDeviceData(model);
        }

        public Task<Outcome<List<CheckModel>, DataException>> DoGetCheckList()
        {
            return _userService.DoGetCheckList();
        }

        public Task<Outcome<AddReportsModelResponse, DataException>> DoAddReport(AddReportModelRequest report)
        {
            return _userService.DoAddReport(report);
        }

        /// <summary>
        /// dateSleptOut is forwarded as a plain int. UserRemote wraps it in a SleptOutModelRequest
        /// before sending.
        /// </summary>
        public Task<Outcome<SleptOutModelResponse, DataException>> DoAddSleptOut(int dateSleptOut)
        {
            return _userService.DoAddSleptOut(dateSleptOut);
        }

    }
}
