/*
 * Keeps the signed-in user and employee, the device ID and a shared table of transport states, all
 * reached through the single static Instance and its property-change events. Login and employee
 * data are saved as JSON strings in Settings by SaveSession, and GetLastSession reads them back.
 * MapTransportDetailStates must run first: it filters, orders and stores the states in the static
 * TransportDetailStates. The static state lookups and GetNextStates/GetPrevStates all read that
 * table and return null until it is set. A separate per-user value in Settings records sleep data
 * and counts as current for a recent window of days.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using meltetix.Helpers;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace meltetix
{
    public class SessionManager : ISessionManager, INotifyPropertyChanged
    {
        private UserModel _userData;
        private EmployeeModel _employeeData;

        /// <summary>
        /// Backed by Xamarin.Essentials Preferences under the key "DeviceID", so it persists across
        /// launches; get returns null if it was never set.
        /// </summary>
        public static string DeviceID
        {
            get
            {
                return Xamarin.Essentials.Preferences.Get(nameof(DeviceID), null);
            }

            set
            {
                Xamarin.Essentials.Preferences.Set(nameof(DeviceID), value);
            }
        }

        public static string DeviceInfo;

        /// <summary>
        /// Static, so it is shared by every instance; the Get* helpers below fall back to null when
        /// it, its States or a matching IdState is missing.
        /// </summary>
        public static StateModelContainer TransportDetailStates { get; set; }

        public static EN_TRANSPORT_STATE? GetStateCode(int? idState)
        {
            return TransportDetailStates?.States?.Where(o => o.IdState == idState)?.FirstOrDefault()?.CODE;
        }

        public static string GetStateDescription(int? idState)
        {
            return TransportDetailStates?.States?.Where(o => o.IdState == idState)?.FirstOrDefault()?.Description;
        }

        public static EN_TRANSPORT_STATE_TYPE? GetStateType(int? idState)
        {
            return TransportDetailStates?.States?.Where(o => o.IdState == idState)?.FirstOrDefault()?.TYPE;
        }

        public static string GetStateColor(int? idState)
        {
            return TransportDetailStates?.States?.Where(o => o.IdState == idState)?.FirstOrDefault()?.Color;
        }

        public static SessionManager Instance { get; } = new SessionManager();

        public bool NoConnectivityWarningDisplayed { get; set; }

        /// <summary>
        /// Gives an empty string, not null, when no user is signed in.
        /// </summary>
        public string AccessToken => UserData == null ? String.Empty : UserData.AccessToken;

        public VersionModel VersionInfo { get; set; }

        /// <summary>
        /// The setter also raises IsUserLogged because that property is derived from UserData and
        /// has no setter of its own.
        /// </summary>
        public UserModel UserData
        {
            get { return _userData; }
            set
            {
                _userData = value;
                OnPropertyChanged("UserData");
                OnPropertyChanged("IsUserLogged");
            }
        }
        public EmployeeModel EmployeeData
        {
            get { return _employeeData; }
            set
            {
                _employeeData = value;
                OnPropertyChanged("EmployeeData");
            }
        }

        public List<EmployeeModel> Employees { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsUserLogged
        {
            get
            {
                return UserData != null;
            }
        }

        /// <summary>
        /// Settings.UserLastSlept holds "&lt;IdUser&gt;.&lt;number&gt;". The trailing "." in the
        /// prefix keeps user 4 from matching a value written for user 42. A number that fails to
        /// parse leaves uld at 0. Otherwise the result is true only when the number is at least
        /// DateTime.Today.AddDays(-6) passed through ToDateInt.
        /// </summary>
        public bool IsSpleptDataSet
        {
            get
            {
                if (!IsUserLogged)
                    return false;
                if (Settings.UserLastSlept != null)
                {
                    if (Settings.UserLastSlept.StartsWith(UserData.IdUser + "."))
                    {
                        int uld = 0;
                        int.TryParse(Settings.UserLastSlept.Substring((UserData.IdUser + ".").Length), out uld);
                        if (uld >= DateTime.Today.AddDays(-6).ToDateInt())
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no user is signed in; otherwise it overwrites the single stored value,
        /// including one saved for another user.
        /// </summary>
        public void SaveSpleptData(int data)
        {
            if (IsUserLogged)
                Settings.UserLastSlept = UserData.IdUser + "." + data;
        }


        public bool IsAdmin
        {
            get
            {
                // The comparison is case-insensitive because the username is upper-cased first.
                return IsUserLogged && UserData.Username.ToUpper() == "ADMIN";
            }
        }

        /// <summary>
        /// Gives each state code its step in the transport flow. Codes that share a number, such as
        /// COM, COMMOD and NONCOM at 3, are alternatives at the same step. CAN at -1 sorts first
        /// and cannot be a starting point for GetNextStates/GetPrevStates, because they require an
        /// order of 0 or more.
        /// </summary>
        public readonly Dictionary<EN_TRANSPORT_STATE, int> StatesMap = new Dictionary<EN_TRANSPORT_STATE, int>()
        {
            {EN_TRANSPORT_STATE.CAN, -1},
            {EN_TRANSPORT_STATE.PIAINV, 0 },
            {EN_TRANSPORT_STATE.PIAMOD, 0 },
            {EN_TRANSPORT_STATE.LET, 1 },
            {EN_TRANSPORT_STATE.INC, 2 },            
            {EN_TRANSPORT_STATE.COM, 3 },
            {EN_TRANSPORT_STATE.COMMOD, 3 },
            {EN_TRANSPORT_STATE.NONCOM, 3 },
            {EN_TRANSPORT_STATE.SUBMOD, 4 },            
        };

        public void MapTransportDetailStates(StateModelContainer states)
        {
            // Keeps only states whose code has an order in StatesMap; the other states with a
            // sub-state are then appended.
            var filteredStates = states.States.Where(s => StatesMap.ContainsKey(s.CODE.Value)).ToList();
            filteredStates.AddRange(states.States.Where(s => s.IdSubState != null && !StatesMap.ContainsKey(s.CODE.Value)));

            foreach (var state in filteredStates)
            {
                // StatesMap.Where never returns null, so sO is the mapped order, or 0 when the
                // code is absent from the map.
                var sO = StatesMap.Where(o => o.Key == state.CODE)?.FirstOrDefault().Value;
                // Every state with a sub-state, mapped or not, gets 999 so it sorts after all
                // mapped steps.
                if (state.IdSubState != null)
                {
                    state.Order = 999;
                }
                else
                {
                    state.Order = sO == null ? -1 : sO.Value;
                }
            }

            // This sort is what GetNextStates and GetPrevStates depend on. The passed container
            // itself is modified, and it then becomes the shared table.
            states.States = filteredStates.OrderBy(s => s.Order).ToList();

            TransportDetailStates = states;
        }

        public static bool IsCloseState(int idState)
        {
            // Returns false when the table is unset or no state has that IdState.
            return TransportDetailStates?.States?.Where(s=>s.IdState == idState)?.FirstOrDefault()?.TYPE == EN_TRANSPORT_STATE_TYPE.APPCLOSE;
        }

        public int? GetIDState(EN_TRANSPORT_STATE stateCode)
        {
            return TransportDetailStates?.States.Where(s => s.CODE == stateCode)?.FirstOrDefault()?.IdState;
        }

        public EN_TRANSPORT_STATE? GetState(int idState)
        {
            return TransportDetailStates?.States.Where(s => s.IdState == idState)?.FirstOrDefault()?.CODE;
        }

        /// <summary>
        /// Finds the smallest order above the current one and returns every state with it. For
        /// example, from LET (1) this returns the INC states (2), and from SUBMOD (4) it returns
        /// the sub-state entries at 999. It returns null for an unknown code, for CAN, or when
        /// nothing follows.
        /// </summary>
        public StateModel[] GetNextStates(EN_TRANSPORT_STATE curStateCode)
        {
            if (TransportDetailStates == null || TransportDetailStates.States == null ||
                TransportDetailStates.States.Count == 0)
                return null;

            var curOrder = TransportDetailStates.States.FirstOrDefault(s => s.CODE == curStateCode)?.Order;
            if (curOrder != null && curOrder >= 0)
            {
                var nextOrder = TransportDetailStates.States.FirstOrDefault(s => s.Order > curOrder)?.Order;
                if (nextOrder != null)
                {
                    return TransportDetailStates.States.Where(s => s.Order == nextOrder).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns every state at the largest order below the current one. For example, from LET
        /// (1) this gives PIAINV and PIAMOD (0), and from PIAINV (0) it gives CAN (-1).
        /// </summary>
        public StateModel[] GetPrevStates(EN_TRANSPORT_STATE curStateCode)
        {
            if (TransportDetailStates == null || TransportDetailStates.States == null ||
                TransportDetailStates.States.Count == 0)
                return null;

            var curOrder = TransportDetailStates.States.FirstOrDefault(s => s.CODE == curStateCode)?.Order;
            if (curOrder != null && curOrder >= 0)
            {
                var prevOrder = TransportDetailStates.States.LastOrDefault(s => s.Order < curOrder)?.Order;
                if (prevOrder != null)
                {
                    return TransportDetailStates.States.Where(s => s.Order == prevOrder).ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// A null argument leaves the previously stored JSON untouched, as in the two overloads
        /// below.
        /// </summary>
        public void SaveSession(LoginModelResponse lm)
        {
            if (lm == null)
                return;

            Settings.UserLastSession = JsonConvert.SerializeObject(lm);
        }

        public void SaveSession(EmployeeModel em)
        {
            if (em == null)
                return;

            Settings.EmployeeLastSession = JsonConvert.SerializeObject(em);
        }

        public void SaveSession(StateModelContainer states)
        {
            if (states == null)
                return;

            Settings.TransportDetailsStatesLastSession = JsonConvert.SerializeObject(states);
        }

        /// <summary>
        /// Both the login and the employee strings must be present, or it returns false without
        /// changing anything. Any exception from deserialization or from the UserModel constructor
        /// is caught and reported as false. The stored transport states are not read here.
        /// </summary>
        public bool GetLastSession()
        {
            try
            {
                var data = Settings.UserLastSession;
                if (string.IsNullOrEmpty(data))
                    return false;

                var empData = Settings.EmployeeLastSession;
                if (string.IsNullOrEmpty(empData))
                    return false;

                var lm = JsonConvert.DeserializeObject<LoginModelResponse>(data);
                UserData = new UserModel(lm);

                EmployeeData = JsonConvert.DeserializeObject<EmployeeModel>(empData);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
