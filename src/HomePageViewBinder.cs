using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    public class HomePageViewBinder : BaseViewModel, IHomeView
    {
        private string _MissionText = "MISSIONE";
        private string _MissionNumberText = null;
        private string _TrucksText = "VEICOLI";
        private string _TrucksNumberText = null;
        private string _dataQueueNumberText = null;
        private string _ClockText = null;
        private string _Version = null;
        private string _RemainingTime = null;
        private bool _ShowMissionData = false;
        private string _MissionEndTime = null;
        private string _MissionEndTimeCalc = null;
        private HomePage _currentPage;
        private IHomeDataPresenter _dataPresenter;
        private IHomeInputActionPresenter _presenter;

        public HomePage CurrentPage
        {
            get
            {
                return _currentPage;
            }
        }

        public string Username
        {
            get
            {
                return SessionManager.Instance.EmployeeData?.FullName;
            }
        }

        public HomePageViewBinder(HomePage currentPage)
        {
            _currentPage = currentPage;

            // One presenter serves as both the action and the data presenter; the mission data is
            // requested when the page appears (LoadInitialContent).
            HomePresenter homePresenter = new HomePresenter(this);
            _presenter = homePresenter;
            _dataPresenter = homePresenter;

            // Each tick posts its work to the main thread before ClockText changes, because that
            // property is bound to the UI.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ClockText = DateTimeString();
                });
                return true; // True = Repeat again, False = Stop the timer
            });

            // Set here once because the timer's first tick comes only after 60 seconds.
            ClockText = DateTimeString();
            // Reads as the version string followed by the build string in parentheses.
            Version = AppInfo.VersionString + " (" + AppInfo.BuildString + ")";
        }

        /// <summary>
        /// Short date and short time joined by " - ", both formatted for the device's current
        /// culture.
        /// </summary>
        private string DateTimeString()
        {
            return $"{DateTime.Now.ToShortDateString() + " - " + DateTime.Now.ToShortTimeString()}";
        }


        public string MissionText
        {
            get
            {
                return _MissionText;
            }
            set
            {
                _MissionText = value;
                OnPropertyChanged(nameof(MissionText));
            }
        }

        public string MissionNumberText
        {
            get
            {
                return _MissionNumberText;
            }
            set
            {
                _MissionNumberText = value;
                OnPropertyChanged(nameof(MissionNumberText));
            }
        }

        public string TrucksText
        {
            get
            {
                return _TrucksText;
            }
            set
            {
                _TrucksText = value;
                OnPropertyChanged(nameof(TrucksText));
            }
        }

        public string TrucksNumberText
        {
            get
            {
                return _TrucksNumberText;
            }
            set
            {
                _TrucksNumberText = value;
                OnPropertyChanged(nameof(TrucksNumberText));
            }
        }

        public string DataQueueNumberText
        {
            get
            {
                return _dataQueueNumberText;
            }
            set
            {
                _dataQueueNumberText = value;
                OnPropertyChanged(nameof(DataQueueNumberText));
            }
        }


        public string ClockText
        {
            get
            {
                return _ClockText;
            }
            set
            {
                _ClockText = value;
                OnPropertyChanged(nameof(ClockText));
            }
        }

        public string Version
        {
            get
            {
                return _Version;
            }
            set
            {
                _Version = value;
                OnPropertyChanged(nameof(Version));
            }
        }


        public string RemainingTime
        {
            get
            {
                return _RemainingTime;
            }
            set
            {
                _RemainingTime = value;
                OnPropertyChanged(nameof(RemainingTime));
            }
        }


        public bool ShowMissionData
        {
            get
            {
                return _ShowMissionData;
            }
            set
            {
                _ShowMissionData = value;
                OnPropertyChanged(nameof(ShowMissionData));
            }
        }

        public string MissionEndTime
        {
            get
            {
                return _MissionEndTime;
            }
            set
            {
                _MissionEndTime = value;
                OnPropertyChanged(nameof(MissionEndTime));
            }
        }

        public string MissionEndTimeCalc
        {
            get
            {
                return _MissionEndTimeCalc;
            }
            set
            {
                _MissionEndTimeCalc = value;
                OnPropertyChanged(nameof(MissionEndTimeCalc));
            }
        }


        /// <summary>
        /// Uses the device's local date: true on Saturday and Sunday, false on other days.
        /// </summary>
        public bool ShowSleptOut
        {
            get
            {
                return DateTime.Today.DayOfWeek == DayOfWeek.Saturday || DateTime.Today.DayOfWeek == DayOfWeek.Sunday;
            }
        }

        /// <summary>
        /// The button and the label never show together. On a weekend the button shows until
        /// SessionManager reports the slept-out data as set, and then the label shows instead. On
        /// weekdays both are false.
        /// </summary>
        public bool ShowSleptOutButton
        {
            get
            {
                return ShowSleptOut && !SessionManager.Instance.IsSpleptDataSet;
            }
        }

        public bool ShowSleptOutLabel
        {
            get
            {
                return ShowSleptOut && SessionManager.Instance.IsSpleptDataSet;
            }
        }

        public bool IsAdmin
        {
            get
            {
                return SessionManager.Instance.IsAdmin;
            }
        }

        private Color _TimeColor = Color.Black;
        public Color TimeColor
        {
            get
            {
                return _TimeColor;
            }
            set
            {
                _TimeColor = value;
                OnPropertyChanged(nameof(TimeColor));
            }
        }

        public string UserHeader
        {
            get
            {
                return SessionManager.Instance.EmployeeData.FullName;
            }
        }

        public string UserDetail
        {
            get
            {
                return "Some other user info";
            }
        }

        /// <summary>
        /// The getter chooses the icon from the stored read flag. The setter expects the text
        /// "True" or "False", stores whether it equals "True", and raises a change so bindings read
        /// the icon again. For example, setting "False" marks notifications unread, and the getter
        /// then returns bell_new.png.
        /// </summary>
        public string NotificationImageSource
        {
            get
            {
                return PushNotificationManager.Instance.ReadList().Read ? "bell.png" : "bell_new.png";
            }
            set
            {
                PushNotificationManager.Instance.UpdateReadStatus(value.Equals(true.ToString()));
                OnPropertyChanged(nameof(NotificationImageSource));
            }
        }

        /// <summary>
        /// Builds the counter texts from the presenter's counts and, while a mission is active,
        /// also builds its remaining time and its projected and planned end times.
        /// </summary>
        public void Refresh(int? detailsToDo, int? detailsDone, int? nTrucks)
        {
            string missionNumberStr = "";
            if (detailsToDo > 0)
            {
                missionNumberStr = detailsToDo.ToString();
            }
            else
            {
                missionNumberStr = "0";
            }

            missionNumberStr += "/";

            if (detailsDone > 0)
            {
                missionNumberStr += detailsDone.ToString();
            }
            else
            {
                missionNumberStr += "0";
            }


            MissionNumberText = string.Format(missionNumberStr != "0/0" ? "(" + missionNumberStr + ")" : "");

            // Trucks follow the same rule: 2 gives "(2)", and null or 0 gives an empty string.
            TrucksNumberText = string.Format(nTrucks > 0 ? "(" + nTrucks.ToString() + ")" : "");

            // The queue count is always shown; a null count is displayed as "(0)".
            DataQueueNumberText = string.Format("({0})", DataHandlerManager.Instance.NDataToSend ?? 0);


            // When no mission is active, the time fields keep the values they last had.
            ShowMissionData = DataHandlerManager.Instance.HasMissionActive;

            if (ShowMissionData)
            {
                if (DataHandlerManager.Instance.ActiveRemaining != null)
                {
                    // The projected end is the current time plus the remaining time; for example,
                    // 1h 30m remaining at 14:00 projects 15:30.
                    DateTime projectedEnd = DateTime.Now.Add(DataHandlerManager.Instance.ActiveRemaining.Value);

                    DateTime? endtime = DataHandlerManager.Instance.ActiveEnd;

                    
                    // A missing end time also gives red, because black needs an end time that the
                    // projection does not pass.
                    TimeColor = endtime != null && projectedEnd <= endtime ? Color.Black : Color.Red;

                    // Whole hours, days included: a remaining time of 26 hours shows as "26h".
                    RemainingTime = string.Format("{0}h {1}m ", (int)DataHandlerManager.Instance.ActiveRemaining.Value.TotalHours, DataHandlerManager.Instance.ActiveRemaining.Value.Minutes);

                    // Only the time is shown when the projected end falls on today's day of the
                    // year; otherwise the date is included in dd/MM/yy HH:mm form.
                    string endDateStr = projectedEnd.DayOfYear == DateTime.Today.DayOfYear ? projectedEnd.ToString("HH:mm") : projectedEnd.ToString("dd/MM/yy HH:mm");

                    string endDateStrCalc = "";

                    if (endtime != null)
                    {
                        // The mission's own end time uses the same formatting and stays empty when
                        // there is none.
                        endDateStrCalc = endtime.Value.DayOfYear == DateTime.Today.DayOfYear ? endtime.Value.ToString("HH:mm") : endtime.Value.ToString("dd/MM/yy HH:mm");
                    }

                    MissionEndTime = endDateStr;
                    MissionEndTimeCalc = endDateStrCalc;

                    
                    
                }
                else
                {
                    // An active mission without a remaining time clears all three time texts.
                    MissionEndTime = "";
                    MissionEndTimeCalc = "";
                    RemainingTime = "";
                }
            }

        }

        /// <summary>
        /// The weekend flags are computed each time they are read and have no setters, so this call
        /// is what makes the page pick up a new day or a change in the slept-out state.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(ShowSleptOut));
            OnPropertyChanged(nameof(ShowSleptOutButton));
            OnPropertyChanged(nameof(ShowSleptOutLabel));
        }


        /// <summary>
        /// These Go methods, like SetSpleptOut, Reload and Logout, only forward to the matching
        /// presenter action.
        /// </summary>
        public void GoTransport()
        {
            _presenter.ActionGoToTransportDetailList();
        }

        public void GoTruck()
        {
            _presenter.ActionGoTruck();
        }


        public void GoSettings()
        {
            _presenter.ActionGoSettings();
        }

        public void GoTrucks()
        {
            _presenter.ActionGoTrucks();
        }

        

        /// <summary>
        /// Does nothing when the queue count is null or zero, so the queue page opens only while
        /// data is waiting to be sent.
        /// </summary>
        public void GoToDataQueue()
        {
            if (DataHandlerManager.Instance.NDataToSend != null)
                if (DataHandlerManager.Instance.NDataToSend.Value > 0)
                {
                    _presenter.ActionGoToDataQueue();
                     
                }
        }

        public void GoCheckList()
        {
            _presenter.ActionShowCheckList();
        }

        public void SetSpleptOut()
        {
            _presenter.ActionSetSpleptOut();
        }

        public void Reload()
        {
            _presenter.ActionGetMissionData();
        }

        /// <summary>
        /// Asks the presenter for the mission data and refreshes what is read from the
        /// session (user, admin tile, slept out, bell); the counts and times arrive later through
        /// Refresh(todo, done, trucks).
        /// </summary>
        public System.Threading.Tasks.Task LoadInitialContent()
        {
            // The request starts before the session-based properties are announced, and the method
            // returns an already completed task without waiting on the presenter.
            _presenter.ActionGetMissionData();
            Refresh();
            OnPropertyChanged(nameof(Username));
            OnPropertyChanged(nameof(IsAdmin));
            OnPropertyChanged(nameof(NotificationImageSource));
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void Logout()
        {
            _presenter.Logout();
        }
        
        
    }
}
