/*
 * Lets hash-based collections and LINQ treat two TruckModel objects as equal whenever their
 * IdTruck values match.
 */
using System.Collections.Generic;

namespace meltetix
{
    class CompareTruck : IEqualityComparer<TruckModel>
    {
        public bool Equals(TruckModel x, TruckModel y)
        {
            return x.IdTruck == y.IdTruck;
        }

        public int GetHashCode(TruckModel truck)
        {
            return truck.IdTruck.GetHashCode();
        }
    }
}
