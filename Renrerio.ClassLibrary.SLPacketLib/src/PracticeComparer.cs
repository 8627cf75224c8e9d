/*
 * Compares SearchData entries by their Practice value alone, for use in hash-based collections.
 * Entries whose Practice is null never compare equal, not even to themselves, and all hash to -1.
 */
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class PracticeComparer : IEqualityComparer<SearchData> {
        #region Methods
        public bool Equals(SearchData x, SearchData y) {
            return x.Practice != null && y.Practice != null && x.Practice.Equals(y.Practice);
        }

        public int GetHashCode(SearchData obj) {
            if (obj.Practice != null) {
                return obj.Practice.GetHashCode();
            }

            return -1;
        }
        #endregion
    }
}
