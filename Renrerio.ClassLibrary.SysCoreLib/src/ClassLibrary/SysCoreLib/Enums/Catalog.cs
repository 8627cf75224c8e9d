using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.SysCoreLib.Enums
{
    [ComVisible(false)]
    public enum Catalog
    {
        /// <summary>
        /// Non Careogiver Software
        /// </summary>
        Ncs,
        /// <summary>
        /// Caregiver Management
        /// </summary>
        Crm,
        /// <summary>
        /// Floor Risk Prevention
        /// </summary>
        Frp,       
        /// <summary>
        /// Protal
        /// </summary>
        Portal,
        /// <summary>
        /// Questionnaire Analytics
        /// </summary>
        QA,
        /// <summary>
        /// Diabetes Sensor Utility
        /// </summary>
        Diabetes,
        /// <summary>
        /// Facility RemoteRx
        /// </summary>
        Facts,
        /// <summary>
        /// Diagnostics
        /// </summary>
        Diagnostics
    }
}
