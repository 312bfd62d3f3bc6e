/*
 * Thin facade over an ITransportDataService. Each method passes its arguments straight to the
 * same-named method of the service given at construction and returns that task unchanged. It
 * covers missions, transports and their details, reading, updating (one or many) and removing
 * detail states, uploading detail media, the state list and the server mission reset. Nothing is
 * caught here, so failures reach callers inside each Outcome as the source builds it, and the
 * error type differs by method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace meltetix
{
    public class TransportDataService
    {
        private ITransportDataService _transportService;
        /// <summary>
        /// Sets no source. Every method below dereferences _transportService, so callers need an
        /// instance built with the other constructor.
        /// </summary>
        public TransportDataService() { }
        public TransportDataService(ITransportDataService transportService)
        {
            _transportService = transportService;
        }

        /// <summary>
        /// The defaults of -1, -1 and false are forwarded exactly as given, and the source decides
        /// what they mean.
        /// </summary>
        public Task<Outcome<MissionModelContainer, MissionException>> GetMissionData(int startRange = -1, int endRange = -1, bool getAllEmployee = false)
        {
            return _transportService.GetMissionData(startRange, endRange, getAllEmployee);
        }

        public Task<Outcome<List<TransportDetailModel>, TransportException>> GetTransportDetails()
        {
            return _transportService.GetTransportDetails();
        }

        public Task<Outcome<TransportModelContainer, TransportException>> GetTransport(int idTransport)
        {
            return _transportService.GetTransport(idTransport);
        }

        /// <summary>
        /// Both dates are plain ints and are passed through without checks or conversion.
        /// </summary>
        public Task<Outcome<TransportDetailStateContainer, TransportException>> GetTransportDetailStates(int idTransportDetail, int dateStart, int dateEnd)
        {
            return _transportService.GetTransportDetailStates(idTransportDetail, dateStart, dateEnd);
        }

        public Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailState(TransportDetailStateUpdateModel model)
        {
            return _transportService.UpdateTransportDetailState(model);
        }
        /// <summary>
        /// This is the batch form of UpdateTransportDetailState: it takes a different model type
        /// but returns the same response type.
        /// </summary>
        public Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> UpdateTransportDetailStates(TransportDetailStatesUpdateModel model)
        {
            return _transportService.UpdateTransportDetailStates(model);
        }
        public Task<Outcome<TransportDetailStateUpdateResponse, TransportException>> RemoveTransportDetailState(TransportDetailStateRemoveModel model)
        {
            return _transportService.RemoveTransportDetailState(model);
        }
        public Task<Outcome<TransportDetailMediaResponse, TransportException>> SendTransportDetailMedia(TransportDetailMediaUploadModel model)
        {
            return _transportService.SendTransportDetailMedia(model);
        }

        public Task<Outcome<StateModelContainer, StateException>> GetStates()
        {
            return _transportService.GetStates();
        }

        public Task<Outcome<ResetServerMissionDataResponse, MissionException>> ResetServerMissionData()
        {
            return _transportService.ResetServerMissionData();
        }
    }
}
