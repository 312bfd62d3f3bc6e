/*
 * Fetches app parameters, transport states and employees from the remote services and falls back
 * to a local copy when offline or when the call fails. Each getter follows the same path: if
 * IsConnected, call the service; on success store the element as JSON in Preferences under a fixed
 * key and return it with true; otherwise read that key back and return it with false, or return a
 * typed invalidData exception when no copy exists. Each getter's save and load must use the same
 * key string, or the fallback never finds the saved data.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace meltetix
{


    /// <summary>
    /// classe to manage data service
    /// </summary>
    public class DataServiceManager
    {
        /// <summary>
        /// Created eagerly when the type is first used, so Instance never returns null.
        /// </summary>
        static DataServiceManager instance = new DataServiceManager();
        public static DataServiceManager Instance
        {
            get
            {
                return instance;
            }
        }

        // <summary>
        /// se true è connesso
        /// </summary>
        bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        /// <summary>
        /// Get parameters api
        /// </summary>
        public async Task<OutcomeData<ParameterModelContainer, ParameterException>> GetAppParameters()
        {
            ParameterDataService parameterDataManager = RemoteDataManager.Instance.ParameterDataService;

            // Only NetworkAccess.Internet counts as online; constrained, local or no access skip
            // the call and go straight to the backup.
            if (IsConnected)
            {
                Outcome<ParameterModelContainer, ParameterException> result = await parameterDataManager.GetParameters();
                // Any event other than success falls through to the backup, so a server failure
                // while online still yields the last saved parameters.
                if (result.Event == OutcomeEvents.success)
                {
                    // SaveBackup skips a null element, so an earlier backup is kept in that case.
                    SaveBackup(result.Element, "BKParameter");

                    // Unlike the other two getters, this passes the whole Outcome on rather than
                    // just its Element.
                    return new OutcomeData<ParameterModelContainer, ParameterException>(result, true);
                }
            }
            var parameterAppFromBackup = LoadBackup<ParameterModelContainer>("BKParameter");

            // Null here means nothing was ever saved under the key, for example on a first run
            // without network.
            if (parameterAppFromBackup == null)
                return new OutcomeData<ParameterModelContainer, ParameterException>(new ParameterException(ParameterException.Types.invalidData));

            return new OutcomeData<ParameterModelContainer, ParameterException>(parameterAppFromBackup, false);
        }


        /// <summary>
        /// Get sates api
        /// </summary>
        public async Task<OutcomeData<StateModelContainer, StateException>> GetStates()
        {
            TransportDataService transportDataManager = RemoteDataManager.Instance.TransportDataService;
            if (IsConnected)
            {
                Outcome<StateModelContainer, StateException> result = await transportDataManager.GetStates();
                if (result.Event == OutcomeEvents.success)
                {
                    SaveBackup(result.Element, "TransportDetailsStatesLastSession");

                    return new OutcomeData<StateModelContainer, StateException>(result.Element, true);
                }

            }

            // Reached both when offline and when the online call did not succeed.
            var statesFromBackup = LoadBackup<StateModelContainer>("TransportDetailsStatesLastSession");

            if (statesFromBackup == null)
            {
                return  new OutcomeData<StateModelContainer, StateException>(new StateException(StateException.Types.invalidData));
            }

            return new OutcomeData < StateModelContainer, StateException> (statesFromBackup, false);

        }

        /// <summary>
        /// Get employees api
        /// </summary>
        public async Task<OutcomeData<List<EmployeeModel>, EmployeeException>> GetEmployees()
        {
            UserDataService userDataManager = RemoteDataManager.Instance.UserDataService;

            if (IsConnected)
            {
                Outcome<List<EmployeeModel>, EmployeeException> result = await userDataManager.DoGetAllEmployeeData();
                if (result.Event == OutcomeEvents.success)
                {
                    SaveBackup(result.Element, "Employees");

                    return new OutcomeData<List<EmployeeModel>, EmployeeException>(result.Element, true);
                }
            }

            var employeesFromBackup = LoadBackup<List<EmployeeModel>>("Employees");

            if (employeesFromBackup == null)
            {
                // error dopo aver latto fallire tentativo net + backup

                return new OutcomeData<List<EmployeeModel>, EmployeeException>(new EmployeeException(EmployeeException.Types.invalidData));
            }
            else
            {
                return new OutcomeData<List<EmployeeModel>, EmployeeException>(employeesFromBackup, false);
            }
        }

        /// <summary>
        /// Load backup data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T LoadBackup<T>(string key)
        {
            if (string.IsNullOrEmpty(key))
                return default(T);

            // A key that was never set comes back as null, so the method returns default(T); for
            // the list and container types used here that is null, which the callers read as no
            // backup.
            string data = Preferences.Get(key, null);

            if (data != null)
                return JsonConvert.DeserializeObject<T>(data);

            return default(T);
        }

        /// <summary>
        /// Save Backup data
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <param name="name"></param>
        bool SaveBackup<T>(T element, string name)
        {
            // Refusing null keeps a missing element from replacing a good backup with the JSON
            // text null.
            if (element == null)
            {
                return false;
            }

            string data = JsonConvert.SerializeObject(element);
            // Preferences keeps the string across app restarts, which is what lets the getters
            // answer offline after a relaunch.
            Preferences.Set(name, data);

            return true;
        }

    }
}
