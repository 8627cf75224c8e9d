using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Physician profile list read from an XML file (phyprofiles.xml) in the form of the technicians
    /// list: a PhyProfiles element holding one PhyProfile element per profile, its values as
    /// attributes. Raises PropertyChanged with "RefreshList" after each reload from an existing file.
    /// </summary>
    public class PhyProfiles : ObservableCollection<PhyProfile>, INotifyPropertyChanged
    {
        const string CPHYPROFILES = "PhyProfiles";
        const string CPHYPROFILE = "PhyProfile";
        const string CYES = "yes";

        private readonly string path;

        public virtual event PropertyChangedEventHandler PropertyChanged;

        public PhyProfiles(string path)
        {
            this.path = path;
            Refresh();
        }

        /// <summary>
        /// A missing file leaves the list empty. Entries without a positive ID or a name are dropped.
        /// </summary>
        public void Refresh()
        {
            Clear();

            if (!FileHelper.CheckFileExists(path, null))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);
            foreach (XmlNode node in xmlDoc.SelectNodes("/" + CPHYPROFILES + "/" + CPHYPROFILE))
            {
                PhyProfile profile = new PhyProfile { Id = -1, Name = String.Empty };
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    string value = attribute.Value;
                    switch (attribute.Name)
                    {
                        case "ID": profile.Id = int.TryParse(value, out int id) ? id : -1; break;
                        case "Name": profile.Name = value; break;
                        case "PracticeName": profile.PracticeName = value; break;
                        case "Addr1": profile.Addr1 = value; break;
                        case "Addr2": profile.Addr2 = value; break;
                        case "Addr3": profile.Addr3 = value; break;
                        case "Technician": profile.Technician = value; break;
                        case "NPI": profile.NPINumber = value; break;
                        case "IsDefault": profile.IsDefault = value.ToLower() == CYES; break;
                        case "IsTechnicianIncluded": profile.IsTechnicianIncluded = value.ToLower() == CYES; break;
                    }
                }
                if (profile.Id > 0 && !String.IsNullOrEmpty(profile.Name.Trim()))
                    Add(profile);
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RefreshList"));
        }
    }
}
