using System;

namespace meltetix
{
    /// <summary>
    /// Callbacks from the home interactor; each request gets a success and an error method.
    /// </summary>
    public interface IHomeOutputActionPresenter
    {
        void ActionGetMissionDataError(MissionException e);
        void ActionGetMissionDataSuccess(int? todo, int? done, int? trucks);

        void ActionSetSpleptOutEndedWithError(Exception e);
        void ActionSetSpleptOutEndedWithSuccess(int dataSlept);
    }
}
