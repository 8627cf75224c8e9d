/*
 * Compares SearchData records by last name plus an optional first name, joined as "Last, First",
 * so that set and grouping operations treat matching names as one entry.
 */
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLPacketLib {
    public class NameComparer : IEqualityComparer<SearchData> {
        public bool Equals(SearchData x, SearchData y) {
            // A record with no last name never equals any record, not even itself.
            if(x.LastName == null || y.LastName == null)
                return false;
            // Case is ignored: "Smith, Ann" and "SMITH, ann" both become "smith, ann", and an
            // empty first name adds no comma.
            string nameX = (x.LastName + (x.FirstName.Length > 0 ? ", " + x.FirstName : string.Empty)).ToLower();
            string nameY = (y.LastName + (y.FirstName.Length > 0 ? ", " + y.FirstName : string.Empty)).ToLower();
            return nameX.Equals(nameY);
        }
        public int GetHashCode(SearchData obj) {
            string name = obj.LastName + (obj.FirstName.Length > 0 ? ", " + obj.FirstName : string.Empty);
            if(name.Trim().Length == 0)
                return -1;
            return name.GetHashCode();
        }
    }
}
