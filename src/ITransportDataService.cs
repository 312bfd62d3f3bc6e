/*
 * Remote calls for missions, transport details, their states, media and the server reset. Each
 * returns an Outcome that holds the element on success or the typed exception on failure, so
 * callers check Event before reading Element or Error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace meltetix
{
    /**
     * Service of the missions, transports and their states
     */
    public interface ITransportDataService
    {
        /// <summary>
        /// Both range bounds default to -1 and getAllEmployee to false when the caller passes
        /// nothing.
        /// </summary>
        Task<Outcome<MissionModelContainer, MissionException>> GetMissionData(int startRange = -1, int endRange = -1, bool getAllEmployee = false);
        Task<Outcome<List<TransportDetailModel>, TransportException>> GetTransportDetails();
        Task<Outcome<TransportModelContainer, TransportException>> GetTransport(int idTransport);
        Task<Outcome<TransportDetailStateContainer, TransportException>> GetTransportDetailStates(int idTransportDetail, int dateStart, int dateEnd);
        Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailState(TransportDetailStateUpdateModel model);
        Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailStates(TransportDetailStatesUpdateModel model);
        /// <summary>
        /// Removing a state returns the same response type as both update calls.
        /// </summary>
        Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> RemoveTransportDetailState(TransportDetailStateRemoveModel model);
        Task<Outcome<TransportDetailMediaResponse, TransportException>> SendTransportDetailMedia(TransportDetailMediaUploadModel model);
        Task<Outcome<StateModelContainer, StateException>> GetStates();
        Task<Outcome<ResetServerMissionDataResponse, MissionException>> ResetServerMissionData();
    }
}
