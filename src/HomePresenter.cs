/*
 * Sits between the home view, the router and the interactor. View actions go either to the
 * interactor, for remote work, or to the router, for navigation. The interactor calls back here,
 * and those callbacks refresh the view or change the route. The constructor builds the router and
 * the interactor and gives the interactor this object as its callback target.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace meltetix
{
    public class HomePresenter : IHomeDataPresenter, IHomeInputActionPresenter, IHomeOutputActionPresenter
    {
        public HomePresenter(IHomeView view)
        {
            _view = view;
            // _view must be set first, because the router is built from it.
            _router = new HomeRouter(_view);
            Interactor = new HomeInteractor(this);
        }

        private IHomeView _view;
        private IHomeRouter _router;
        private IHomeInteractor Interactor;

        public void ActionGetMissionData()
        {
            Interactor.GetMissionData();
        }

        public void ActionGetMissionDataError(MissionException e)
        {
            // Only session errors are handled here. Other error types, such as invalidData, are
            // dropped without any message.
            if (e.Type == MissionException.Types.authFailed || e.Type == MissionException.Types.invalidUser)
            {
                _router.ShowErrorMessage("Sessione scaduta!");
                _router.GoToLoginPage();
            }
        }

        public void ActionGetMissionDataSuccess(int? todo, int? done, int? trucks)
        {
            _view.Refresh(todo, done, trucks);
        }

        public void ActionGoToTransportDetailList()
        {
            _router.GoToTransportDetailList();
        }

        public void ActionGoTruck()
        {
            _router.ActionGoToTruckPage();
        }

        public void ActionGoTrucks()
        {
            _router.ActionGoToTrucksPage();
        }

        public void ActionGoToDataQueue()
        {
            _router.ActionGoToDataQueuePage();
        }

        public void ActionGoSettings()
        {
            _router.ActionGoToSettingsPage();
        }

        public void ActionShowCheckList()
        {
            _router.ShowCheckList();
        }

        public async void ActionSetSpleptOut()
        {
            // Nothing is sent unless the user confirms the prompt.
            bool answer = await _view.CurrentPage.DisplayAlert("", "Dichiarare di ave dormito fuori Sabato scorso?", "Si", "Annulla");
            if (answer)
            {
                DateTime date = DateTime.Today;
                // The date sent is the most recent Saturday. On Sunday it is today minus one day,
                // on Monday today minus two, and on Saturday it is today. From Tuesday to Friday
                // nothing is sent and no message is shown, even after the user confirmed.
                switch (date.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        Interactor.SetSpleptOut((date.AddDays(-1)).ToDateInt());
                        break;
                    case DayOfWeek.Monday:
                        Interactor.SetSpleptOut((date.AddDays(-2)).ToDateInt());
                        break;
                    case DayOfWeek.Saturday:
                        Interactor.SetSpleptOut(date.ToDateInt());
                        break;
                    default:
                        break;
                }
            }
        }

        public void ActionSetSpleptOutEndedWithError(Exception e)
        {
            // The exception is not used; the user sees the same fixed message for every failure.
            _router.ShowErrorMessage("Impossibile salvare! Provare più tardi.");
        }

        public void ActionSetSpleptOutEndedWithSuccess(int dataSlept)
        {
            // The date is stored in the session before the view refreshes.
            SessionManager.Instance.SaveSpleptData(dataSlept);
            _view.Refresh();
        }
        public async void Logout()
        {
            bool answer = await _view.CurrentPage.DisplayAlert("Logout", "Sei sicuro di voler effettuare il logout?", "Sì", "Annulla");
            if (answer)
            {
                // App.Logout runs before the login page becomes the new root.
                App.Logout();
                _router.GoToLoginPage();
            }
        }
    }
}
