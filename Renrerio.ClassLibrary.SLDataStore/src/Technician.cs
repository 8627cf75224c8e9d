/*
 * Technician profile that fills IProfile's Id and Name and adds a default flag and an email
 * address.
 */
using System;
using Renrerio.ClassLibrary.SLDataStore.Interfaces;

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class Technician : IProfile
    {
        #region Public Property Members

        public String Name { get; set; }
        public Int32 Id { get; set; }
        /// <summary>
        /// A plain settable flag; this class does not keep a single default.
        /// </summary>
        public Boolean IsDefault { get; set; }
        public String Email { get; set; }

        #endregion Public Property Members
    }
}
