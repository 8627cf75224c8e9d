/*
 * Treats two SearchData records as equal when both have the same non-null Technician string,
 * compared case-sensitively.
 */
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    public class TechnicianComparer : IEqualityComparer<SearchData>
    {
        public bool Equals(SearchData x, SearchData y)
        {
            // A null Technician is never equal to anything, even to another null, yet every null
            // one hashes to -1.
            return x.Technician != null && y.Technician != null && x.Technician.Equals(y.Technician);
        }

        public int GetHashCode(SearchData obj)
        {
            if (obj.Technician != null)
                return obj.Technician.GetHashCode();
            return -1;
        }
    }
}
