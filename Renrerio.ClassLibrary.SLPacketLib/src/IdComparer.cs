/*
 * Matches SearchData only when both Ids are non-null and equal; a null Id never matches, even
 * another null, and hashes to -1.
 */
using System;
using System.Collections.Generic;

namespace Renrerio.ClassLibrary.SLPacketLib
{
    public class IdComparer : IEqualityComparer<SearchData>
    {
        public bool Equals(SearchData x, SearchData y)
        {
            return x.Id != null && y.Id != null && x.Id.Equals(y.Id);
        }

        public int GetHashCode(SearchData obj)
        {
            if (obj.Id != null)
            {
                return obj.Id.GetHashCode();
            }
            return -1;
        }
    }
}
