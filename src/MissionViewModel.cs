using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace meltetix
{
    /// <summary>
    /// missione di quel giorno
    /// </summary>
    public class MissionViewModel
    {
        /// <summary>
        /// id dell'utente del viewmodel
        /// </summary>
        public int IdUser { get; set; }

        /// <summary>
        /// Lista delle attività in corso
        /// </summary>
        public List<TransportViewModel> Active { get; set; }

        /// <summary>
        /// Lista delle attività archiviate
        /// </summary>
        public List<TransportViewModel> Archived { get; set; }

        public List<TransportViewModel> Connected { get; set; }

        /// <summary>
        /// lista tutte le attività
        /// </summary>
        public List<TransportViewModel> FullList
        {
            get
            {
                List<TransportViewModel> list = new List<TransportViewModel>();
                // Archived items come before active ones in the combined list.
                if (HasArchived)
                    list.AddRange(Archived);

                if (HasActive)
                    list.AddRange(Active);

                return list;
            }
        }

        /// <summary>
        /// lista i camion legati agli attività
        /// </summary>
        public List<TruckModel> Trucks { get; set; }

        /// <summary>
        /// lista i camion legati agli attività in corso
        /// </summary>
        [JsonIgnore]
        public List<Truck> ActiveTrucks
        {
            get
            {

                List<Truck> result = new List<Truck>();

                // Null, not an empty list, when there are no active items or no truck list.
                if (!HasActive)
                    return null;

                if (Trucks == null)
                    return null;

                try
                {
                    foreach (var td in Active)
                    {
                        var info = new KeyValuePair<int?, int?>(td.IDDrivingTruck, td.IDTrailerTruck);

                        // Each driving and trailer pair is added once, however many active items
                        // share it.
                        if (td.IDDrivingTruck != null && !result.Any(at => at.Equals(td.IDDrivingTruck, td.IDTrailerTruck)))
                        {
                            // A driving truck id not in Trucks (stale data) leaves this stop out
                            // and goes on with the next.
                            var drivingTruck = Trucks.Where(t => t.IdTruck == td.IDDrivingTruck.Value)?.FirstOrDefault();
                            if (drivingTruck == null)
                                continue;

                            // This sets the flag on the shared TruckModel instance held in Trucks.
                            drivingTruck.IsDrivingTruck = true;

                            TruckModel trailerTruck = null;

                            if (td.IDTrailerTruck != null)
                            {
                                // A trailer id missing from Trucks gets a placeholder plate so the
                                // pair still shows.
                                trailerTruck = Trucks.Where(t => t.IdTruck == td.IDTrailerTruck.Value)?.FirstOrDefault();

                                if (trailerTruck != null)
                                {
                                    trailerTruck.IsDrivingTruck = false;
                                }
                                else
                                {
                                    //Dati non aggiornati, mostriamo data sconosciuto
                                    trailerTruck = new TruckModel()
                                    {
                                        Plate = "- ??? -",
                                        IsDrivingTruck = false
                                    };

                                }
                            }

                            result.Add(new Truck(drivingTruck, trailerTruck, Active, Archived));
                        }
                    }
                }
                catch (Exception e)
                {
                    App.TrackError(e, "ActiveTrucks");
                }
                return result;
            }
        }

        /// <summary>
        /// se true la missioni contiene attività attive
        /// </summary>
        public bool HasActive => Active != null && Active.Count > 0;

        /// <summary>
        /// se ture la missione contiene delle attività archivittate
        /// </summary>
        public bool HasArchived => Archived != null && Archived.Count > 0;

        /// <summary>
        /// se true esistono dettagli
        /// </summary>
        public bool HasDetails => HasActive || HasArchived;

        /// <summary>
        /// percentuale di completamento
        /// </summary>
        public double PercentageDone
        {
            get
            {
                if (!HasActive && HasArchived)
                    return 1;

                // With nothing archived the result is 0, including when there are no items at all.
                if ((!HasArchived && HasActive) || (!HasArchived && !HasActive))
                    return 0;

                // Example: 3 archived and 1 active give 3 / 4 = 0.75; the double cast avoids
                // integer division.
                return (Archived.Count) / ((double)Archived.Count + Active.Count);
            }
        }

        /// <summary>
        /// se true è adapo una mission da leggere
        /// </summary>
        [JsonIgnore]
        public bool IsMissionToRead => Active != null && Active.Any(a => a.StateCode == EN_TRANSPORT_STATE.PIAINV);

        /// <summary>
        /// se true è adapo un attività attva da leggere
        /// </summary>
        [JsonIgnore]
        public bool HasActiveToRead => Active != null && Active.Any(a => a.StateCode == EN_TRANSPORT_STATE.PIAMOD);

        /// <summary>
        /// ritorna il dettaglio
        /// </summary>
        /// <param name="idTransportDetail"></param>
        /// <returns></returns>
        public TransportViewModel GetDetail(int idTransportDetail)
        {
            TransportViewModel result = null;
            if (HasActive)
            {
                // Active is searched first, so an id present in both lists returns the active
                // entry.
                result = Active.FirstOrDefault(d => d.IDTransportDetail == idTransportDetail);
            }

            if (result == null && HasArchived)
            {
                result = Archived.FirstOrDefault(d => d.IDTransportDetail == idTransportDetail);
            }

            return result;
        }

        /// <summary>
        /// aggiorn un td
        /// </summary>
        /// <param name="newTd"></param>
        public void SetDetail(TransportViewModel newTd)
        {
            // IndexOf on a null FirstOrDefault gives -1, so an id that is not present leaves the
            // lists unchanged.
            var indexTdActive = HasActive ? Active.IndexOf(Active.Where(x => x.IDTransportDetail == newTd.IDTransportDetail).FirstOrDefault()) : -1;
            var indexTdArchived = HasArchived ? Archived.IndexOf(Archived.Where(x => x.IDTransportDetail == newTd.IDTransportDetail).FirstOrDefault()) : -1;

            if (indexTdActive >= 0)
            {
                Active[indexTdActive] = newTd;
            }

            // Both lists are checked on their own, so an id present in both is replaced in both.
            if (indexTdArchived >= 0)
            {
                Archived[indexTdArchived] = newTd;
            }
        }

        /// <summary>
        /// ritorna il il camion guidato dall'utente
        /// </summary>
        [JsonIgnore]
        public TruckModel CurrentDrivingTruck
        {
            get
            {
                // Only the first item of the list is used; Trucks must not be null here or this
                // throws.
                if (HasActive)
                    return Trucks.Where(t => t.IdTruck == Active.First().IDDrivingTruck).FirstOrDefault();
                else
                if (HasArchived)
                    return Trucks.Where(t => t.IdTruck == Archived.First().IDDrivingTruck).FirstOrDefault();
                else
                    return null;
            }
        }

        /// <summary>
        /// ritorna il rimorchio in uso
        /// </summary>
        [JsonIgnore]
        public TruckModel CurrentTrailerTruck
        {
            get
            {
                // A null trailer id on the first item matches no truck and returns null.
                if (HasActive)
                    return Trucks.Where(t => t.IdTruck == Active.First().IDTrailerTruck).FirstOrDefault();
                else
                if (HasArchived)
                    return Trucks.Where(t => t.IdTruck == Archived.First().IDTrailerTruck).FirstOrDefault();
                else
                    return null;
            }
        }
    }
}
