/*
 * Binds the notifications page to stored push notifications. A presenter is created over this
 * view, and notifications are requested at construction and on pull to refresh. UpdateView
 * flattens each container's messages into rows, skipping numeric keys, and reverses them. It then
 * picks a list, load or unload icon per row by matching the row's content as a transport id
 * against the mission data's active and then archived transports. The mission data is kept so
 * transport-detail navigation can search the same lists, and removal and back actions go straight
 * to the presenter.
 */
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    public class NotificationsPageViewBinder : BaseViewModel,INotificationsView
    {
        /// <summary>
        /// private fields
        /// </summary>
        private INotificationsInputActionPresenter _presenter;

        /// <summary>
        /// Controls if the refresh pull to refresh is to be shewn
        /// </summary>
        private bool _isRefreshing;

        /// <summary>
        /// The observable Colection containing data
        /// </summary>
        private ObservableCollection<ListViewModel> _dataSource;

        /// <summary>
        /// Creates the presenter over this view first, since GetItemSource forwards to it, then
        /// requests the notifications straight away.
        /// </summary>
        public NotificationsPageViewBinder(NotificationsPage currentPage)
        {
            CurrentPage = currentPage;
            _presenter = new NotificationsPresenter(this);
            GetItemSource();
        }
        public Page CurrentPage { get; }

        private ObservableCollection<PushNotificationContainer> _notifications
        {
            // Each read copies the manager's current list into a new collection, so Notifications
            // reflects the stored list at that moment and edits to the returned collection are not
            // kept.
            get => new ObservableCollection<PushNotificationContainer>(PushNotificationManager.Instance.ReadList().NotificationList);
        }

        public ObservableCollection<PushNotificationContainer> Notifications
        { 
            get { return _notifications; } 
        }

        public String UserHeader { get { return SessionManager.Instance.EmployeeData.FullName; } }
        public string UserDetail { get { return "Notifiche"; } }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read returns a new command; it raises IsRefreshing before requesting the
                // notifications and lowers it afterwards so the pull-to-refresh spinner is
                // cleared.
                return new Command(() =>
                {
                    IsRefreshing = true;
                    GetItemSource();
                    IsRefreshing = false;
                });
            }
        }

        public ObservableCollection<ListViewModel> DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                OnPropertyChanged("DataSource");
            }
        }

        

        private MissionViewModel _missionViewModel{ get; set; }
        #region public functions 

        public void GoBack()
        {
            _presenter.GoBack();
        }

        public void UpdateViewedState()
        {
            

        }

        public void RemoveItem(string guid)
        {
            _presenter.ActionRemoveNotification(guid);
        }

        public void RemoveAllItems()
        {
            _presenter.ActionRemoveAllNotifications();
        }

        public void GoToTransportDetail (int selectedId)
        {
            // Searches the active transports first and falls back to the archived ones when no
            // active match is found or the active list is null; with no match nothing happens.
            var transport = _missionViewModel.Active?.FirstOrDefault(t => t.IDTransportDetail.Equals(selectedId)) ??
            _missionViewModel.Archived?.FirstOrDefault(t => t.IDTransportDetail.Equals(selectedId));
            if (transport != null)
            {
                _presenter.ActionGoToTransportDetail(transport);
            }
            
        }

        public void UpdateView(PushNotificationList notificationList, MissionViewModel data = null)
        {
            // Kept so GoToTransportDetail can later look up the transport by id; when no data is
            // passed (after a removal) the last one is kept.
            _missionViewModel = data = data ?? _missionViewModel;
            ObservableCollection<ListViewModel> source = new ObservableCollection<ListViewModel>();
            foreach (var cnt in notificationList.NotificationList)
            {
                foreach (var msg in cnt.Notifications)
                {
                    // Only messages whose key is not an integer become rows; for example a key of
                    // "12" is skipped.
                    if(!int.TryParse(msg.Key, out int notnm))
                    {
                        source.Add(new ListViewModel (cnt.Date, cnt.Guid, msg));
                    }
                    
                }
            }
            // Reversed so the last message of the last container shows first.
            DataSource = new ObservableCollection<ListViewModel>(source.Reverse());
            foreach (var content in DataSource)
            {
                // Each row is resolved on its own; an exception while resolving one leaves its
                // icon as set so far and moves on to the next row.
                try
                {
                    // Rows without content get the generic list icon and no transport lookup.
                    if (string.IsNullOrEmpty(content.Content))
                    {
                        content.IconSource = "list";
                        continue;
                    }
                        
                    // Starts from an empty transport so an empty Date below means no match has
                    // been found yet.
                    var transport = new TransportViewModel(); 

                    if (data.Active != null)
                    {
                        // When an active list exists, content that is not a number ends the row
                        // with no icon.
                        if (!int.TryParse(content.Content, out _))
                        {
                            continue;
                        }
                        else
                        {
                            // When no active transport has this id the empty one stays, so the
                            // archived list is searched below.
                            transport = data.Active.FirstOrDefault(t => t.IDTransportDetail.Equals(int.Parse(content.Content))) ?? transport;
                        }
                        
                    }

                    // Both conditions hold for a fresh row with no active match, so the archived
                    // list is searched even when Active is null.
                    if (string.IsNullOrEmpty(transport.Date) && string.IsNullOrEmpty(content.IconSource) && data.Archived != null)
                    {
                        
                        transport = data.Archived.FirstOrDefault(t => t.IDTransportDetail.Equals(int.Parse(content.Content)));
                    }
                    

                    if (!string.IsNullOrEmpty(transport.Date))
                    {
                        // Transport type L gives the load icon and every other type gives unload;
                        // a transport with an empty Date gets no icon.
                        if (transport.Type.Equals(EN_TRANSPORT_TYPE.L))
                        {
                            content.IconSource = "load";
                        }
                        else
                        {
                            content.IconSource = "unload";
                        }

                    }
                   
                    
                }
                catch (Exception)
                {
                    continue;
                }
                
            }

        }
        /// <summary>
        /// Clears the list by binding a new empty collection.
        /// </summary>
        public void UpdateView()
        {
            DataSource = new ObservableCollection<ListViewModel>();
        }
        /// <summary>
        /// Asks the presenter for the notifications; used by the constructor and the refresh
        /// command.
        /// </summary>
        public void GetItemSource()
        {
            _presenter.ActionGetNotifications();
        }
        #endregion

        /// <summary>
        /// One row per notification message, carrying its container's date and guid; IconSource is
        /// the only value set after construction, by UpdateView.
        /// </summary>
        public class ListViewModel
        {
            public string Date { get; private set; }
            public string Key { get; private set; }
            public string Data { get; private set; }
            public string Guid { get; private set; }
            public string Content { get; private set; }

            public string IconSource { get; set; }

            public ListViewModel(string date, string guid, PushNotificationModel model)
            {
                Date = date;
                Guid = guid;
                Key = model.Key;
                Data = model.Data;
                Content = model.Content;
            }

        }
    }
}
