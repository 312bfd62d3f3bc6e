/*
 * Shows a popup where the user ticks check items, picks a truck and writes a note, then stores
 * them as a report. The page is its own binding context, and every property setter raises a change
 * notification, so the XAML bindings refresh after each change. The constructor and the refresh
 * command load the check list from a remote service and the truck list from the current mission.
 * The Show methods switch between three panels (checks, trucks, note) so that one is visible at a
 * time. Saving validates the input, stores the report, closes the popup and then raises
 * CallbackEvent.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCheckList : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region events
        /// <summary>
        /// Raised after a report has been stored and the popup popped, with this page as sender and
        /// null as the argument.
        /// </summary>
        public event EventHandler<object> CallbackEvent;
        #endregion
        #region bindings 
        private string _Message;
        private string _Note;
        private List<CheckViewModel> _CheckList;
        private List<TruckModel> _TruckList;
        private TruckModel _Truck;
        private bool _isRefreshing;
        private bool _CheckListViewVisible = true;
        private bool _NoteViewVisible;
        private bool _TruckViewVisible;
        /// <summary>
        /// A new Command is built on every read of this property. It awaits both loads in turn, so
        /// IsRefreshing stays true until the truck list has also finished.
        /// </summary>
        public ICommand CheckListRefreshComand => new Command(async () =>
        {
            IsRefreshing = true;
            await LoadCheckList();
            await LoadTruckList();
            IsRefreshing = false;
        });
        public PopupCheckList()
        {
            try
            {
                InitializeComponent();
                this.SetUseSafeArea(true);
                BindingContext = this;

                // A constructor cannot await, so both loads start without being awaited and run
                // side by side. Each load catches its own exceptions, so the try here only sees
                // errors raised before their first await.
                LoadCheckList();
                LoadTruckList();
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }

        }
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                // A null property name tells bindings that every property changed, so all bound
                // values on the page are re-read, not only Message.
                OnPropertyChanged(null);
            }
        }
        public string Note
        {
            get { return _Note; }
            set
            {
                _Note = value;
                OnPropertyChanged(null);
            }
        }
        public List<CheckViewModel> CheckList
        {
            get { return _CheckList; }
            set
            {
                _CheckList = value;
                OnPropertyChanged(null);
            }
        }
        public List<TruckModel> TruckList
        {
            get { return _TruckList; }
            set
            {
                _TruckList = value;
                OnPropertyChanged(null);
            }
        }
        public TruckModel Truck
        {
            get { return _Truck; }
            set
            {
                _Truck = value;
                OnPropertyChanged(null);
            }
        }
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                OnPropertyChanged(null);
            }
        }
        public bool CheckListViewVisible
        {
            get { return _CheckListViewVisible; }
            set
            {
                _CheckListViewVisible = value;
                OnPropertyChanged(null);
            }
        }
        public bool NoteViewVisible
        {
            get { return _NoteViewVisible; }
            set
            {
                _NoteViewVisible = value;
                OnPropertyChanged(null);
            }
        }
        public bool TruckViewVisible
        {
            get { return _TruckViewVisible; }
            set
            {
                _TruckViewVisible = value;
                OnPropertyChanged(null);
            }
        }
        #endregion
        #region methods
        /// <summary>
        /// Each Show method sets all three visibility flags so exactly one panel is shown. Because
        /// every setter notifies, one switch fires three notifications.
        /// </summary>
        private void ShowNote()
        {
            CheckListViewVisible = false;
            TruckViewVisible = false;
            NoteViewVisible = true;
        }
        private void ShowTrucks()
        {
            CheckListViewVisible = false;
            TruckViewVisible = true;
            NoteViewVisible = false;
        }
        private void ShowChecks()
        {
            CheckListViewVisible = true;
            TruckViewVisible = false;
            NoteViewVisible = false;
        }
        private async Task LoadCheckList()
        {
            try
            {
                // On a failed call or an empty result this text is replaced by a status message.
                Message = "loading ...";
                var output = await RemoteDataManager.Instance.UserDataService.DoGetCheckList();

                if (output.Event == OutcomeEvents.success)
                {
                    // If Element is null, the ?. yields a null CheckList, which the next check
                    // handles like an empty list. Each item copies only the id and description, so
                    // it starts unticked.
                    CheckList = output.Element?.Select(c => new CheckViewModel { IDCheck = c.IDCheck, Description = c.Description }).ToList();
                    if (CheckList == null || CheckList.Count == 0)
                    {
                        Message = "Lista vuota";
                        return;
                    }
                }
                else
                {
                    Message = "Impossibile caricare la lista";
                }
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
        }
        private async Task LoadTruckList()
        {
            try
            {

                // The mission is refreshed before it is read. If there is no mission, TruckList
                // keeps whatever value it had before.
                await DataHandlerManager.Instance.UpdateMission();
                if (DataHandlerManager.Instance.Mission == null) { return; }

                var idActiveDrivingTrucks = DataHandlerManager.Instance.Mission.ActiveTrucks?.Select(t => t.IDDrivingTruck);
                var idActiveTrailerTrucks = DataHandlerManager.Instance.Mission.ActiveTrucks?.Select(t => t.IDTrailerTruck);
                // Archived missions are matched by comparing their Date string with today's date
                // converted through ToDateInt and then to a string.
                var today = DateTime.Today.ToDateInt().ToString();
                var oldIdActiveDrivingTruck = DataHandlerManager.Instance.Mission.Archived?.Where(t => t.Date == today)?.Select(m => m.IDDrivingTruck);
                var oldIdActiveTrailerTruck = DataHandlerManager.Instance.Mission.Archived?.Where(t => t.Date == today)?.Select(m => m.IDTrailerTruck);

                // A truck is kept if its IdTruck appears among the driving or trailer ids of the
                // active trucks, or of today's archived missions. A null id sequence counts as no
                // match. These are deferred LINQ queries, so they are evaluated again for each
                // truck tested.
                var output = DataHandlerManager.Instance.Mission.Trucks?.
                    Where(t => (idActiveDrivingTrucks?.Contains(t.IdTruck) ?? false) ||
                             (idActiveTrailerTrucks?.Contains(t.IdTruck) ?? false) ||
                             (oldIdActiveDrivingTruck?.Contains(t.IdTruck) ?? false) ||
                             (oldIdActiveTrailerTruck?.Contains(t.IdTruck) ?? false)
                    );
                // Distinct uses TruckModel's default equality to drop a truck that matched through
                // more than one source.
                TruckList = output?.Distinct().ToList();
            }
            catch (Exception e)
            {
                App.TrackError(e);
            }
        }
        /// <summary>
        /// The method returns void so the click handler can call it without awaiting. Its order is:
        /// require a truck, require some content, store the report, confirm, close the popup, then
        /// notify listeners.
        /// </summary>
        public async void SendReport()
        {
            if (Truck == null)
            {
                await DisplayAlert("", "Nessun veicolo selezionato", "Ok");
                return;
            }

            var checks = CheckList?.Where(c => c.IsChecked);

            // A report needs at least one ticked check or a non-blank note. A selected truck alone
            // is not enough.
            if (checks == null || checks.Count() == 0)
            {
                if (string.IsNullOrWhiteSpace(Note))
                {
                    await DisplayAlert("", "Nessuna informazione da inviare", "Ok");
                    return;
                }
            }

            // With no ticked checks an empty id list is passed, so a note-only report still
            // carries a list. Example: checks 3 and 7 ticked with note "x" gives AddReport([3, 7],
            // Truck.IdTruck, "x").
            DataHandlerManager.Instance.AddReport(checks?.Select(c => c.IDCheck).ToList() ?? new List<int>(), Truck.IdTruck, Note);
            await DisplayAlert("", "Report inviato", "Ok");
            await Navigation.PopPopupAsync();
            // The callback fires only after the popup has been popped.
            this.Callback();

        }
        #endregion

        #region event

        private void Save_Clicked(object sender, EventArgs e)
        {
            SendReport();
        }
        private void Callback()
        {
            CallbackEvent?.Invoke(this, null);
        }
        private async void Exit_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        protected override bool OnBackButtonPressed()
        {
            // Popping starts but is not awaited. Returning true stops the platform's default back
            // handling.
            Navigation.PopPopupAsync().ContinueWith((task) => true);
            return true;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Only the check panel is toggled here; the truck and note flags are left unchanged.
            CheckListViewVisible = !CheckListViewVisible;
        }
        private async void CloseNoteButton_Clicked(object sender, EventArgs e)
        {
            ShowChecks();
            // The short delay gives the panel switch time to apply before focus changes. The
            // continuation may run off the UI thread, so Unfocus is sent back to the main thread.
            await Task.Delay(100).ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NoteEditor.Unfocus();
                });
            });
        }
        private async void OpenNoteButton_Clicked(object sender, EventArgs e)
        {
            ShowNote();
            await Task.Delay(100).ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NoteEditor.Focus();
                });
            });
        }
        private async void Note_Tapped(object sender, EventArgs e)
        {
            ShowNote();
            await Task.Delay(100).ContinueWith((t) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    NoteEditor.Focus();
                });
            });
        }
        private void CheckList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, and
            // this guard ignores it.
            if (e.SelectedItem == null) { return; }

            var checkedItem = e.SelectedItem as CheckViewModel;

            // Tapping a row flips its tick. Clearing the selection afterwards lets the same row be
            // tapped again.
            checkedItem.IsChecked = !checkedItem.IsChecked;

            ((ListView)sender).SelectedItem = null;
        }
        private void OpenTruckButton_Clicked(object sender, EventArgs e)
        {
            ShowTrucks();
        }
        private void Truck_Tapped(object sender, EventArgs e)
        {
            ShowTrucks();
        }
        private void TruckListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) { return; }

            // The chosen truck is stored, the list selection is cleared, and the check panel is
            // shown again.
            this.Truck = e.SelectedItem as TruckModel;

            ((ListView)sender).SelectedItem = null;

            ShowChecks();
        }
        private void CloseTrucksButton_Clicked(object sender, EventArgs e)
        {
            ShowChecks();
        }
        private void DeleteNoteButton_Clicked(object sender, EventArgs e)
        {
            // The note is cleared and the editor keeps focus so the user can type a new one.
            this.Note = null;
            NoteEditor.Focus();
        }

        #endregion

    }
}
