/*
 * Treats SearchData records as equal when both have a non-null Physician and the two values are
 * equal; records without a physician never match and hash to -1.
 */
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PhysicianComparer : IEqualityComparer<SearchData> {
        public bool Equals(SearchData x, SearchData y) {
            return x.Physician != null && y.Physician != null && x.Physician.Equals(y.Physician);
        }
        public int GetHashCode(SearchData obj) {
            if(obj.Physician == null)
                return -1;
            return obj.Physician.GetHashCode();
        }
    }
}
