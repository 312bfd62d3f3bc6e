using System.Collections.Generic;
using System.Threading.Tasks;

namespace meltetix
{
    /**
     * Service returns
     */
    public interface IUserDataService
    {
        /**
         * Function of service to get Employee Data
         */
        Task<Outcome<EmployeeModel, EmployeeException>> DoGetEmployeeData();

        /**
         * service returns to get all Employee Data
         */
        Task<Outcome<List<EmployeeModel>, EmployeeException>> DoGetAllEmployeeData();

        /**
         * Function to get all user info
         */
        Task<Outcome<LoginModelResponse, LoginException>> DoGetUserData(int userId);

        /**
         * Function to update fcm or model and serial
         */
        Task<Outcome<DeviceDataUpdateResponse, EmployeeException>> UpdateUserDeviceData(DeviceDataModel model);

        /**
         * Function to get ckecklist
         */
        Task<Outcome<List<CheckModel>, DataException>> DoGetCheckList();

        /**
         * Function to add a report
         */
        Task<Outcome<AddReportsModelResponse, DataException>> DoAddReport(AddReportModelRequest report);

        /**
         * Function to confirm slept out in Hotel
         */
        Task<Outcome<SleptOutModelResponse, DataException>> DoAddSleptOut(int dateSleptOut);
    }
}
