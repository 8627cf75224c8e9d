/*
 * Keeps an observable list of Technician entries in step with an XML file at a stored path. The
 * path-taking constructor stores the path and calls Refresh, which clears the list and rebuilds it
 * from each Technician child of a Technicians element. SelectionAttributes fills each entry from
 * its attributes, and only entries with a positive Id and a non-blank Name are kept. Save writes
 * the current items back to the same path, replacing the file, with IsDefault as yes or no so
 * Refresh can read it again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.ClassLibrary.SLDataStore
{
    public class Technicians : ObservableCollection<Technician>, INotifyPropertyChanged
    {
        const string CTECHNICIANS = "Technicians";
        const string CTECHNICIAN = "Technician";
        const string CYES = "yes";
        const string CNO = "no";

        const string THIS_XML_FILE_IS_A_REPRESENTATION_OF_YOUR_LIST_OF_TECHNICIANS = "This xml file is a representation of your list of technicians.";
        const string ISDEFAULT = "IsDefault";
        const string NAME = "Name";
        const string ID = "ID";
        const string EMAIL = "Email";

        string path;
        public string Path
        {
            get { return path; }
        }

        #region Events
        /// <summary>
        /// Raised by Refresh with the name "RefreshList" once a reload finishes.
        /// </summary>
        public virtual event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion Events


        #region Constructors and Initialization
        public Technicians()
            : base()
        {
            Initialize();
        }
        public Technicians(string path)
            : base()
        {
            Initialize();
            // Set after Initialize, which would otherwise reset it to empty, and before Refresh,
            // which reads from it.
            this.path = path;
            this.Refresh();
        }
        private void Initialize()
        {
            path = String.Empty;
        }
        #endregion Constructors and Initialization


        public void Save()
        {
            SaveList(path);
        }

        private void SaveList(string path)
        {
            // Unicode here is UTF-16, and the declaration written records that encoding for
            // readers of the file.
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = false, Encoding = Encoding.Unicode };
            // FileMode.Create makes a new file or truncates an existing one, so the old list is
            // fully replaced.
            FileStream fs = new FileStream(path, FileMode.Create);
            XmlWriter xmlWriter = XmlWriter.Create(fs, settings);

            xmlWriter.WriteStartDocument(true);
            xmlWriter.WriteComment(THIS_XML_FILE_IS_A_REPRESENTATION_OF_YOUR_LIST_OF_TECHNICIANS);
            xmlWriter.WriteStartElement(CTECHNICIANS);
            foreach (Technician item in this)
            {
                xmlWriter.WriteStartElement(CTECHNICIAN);

                xmlWriter.WriteStartAttribute(ISDEFAULT);
                // Stored as "yes" or "no", which SelectionAttributes compares after lowercasing.
                xmlWriter.WriteValue(item.IsDefault ? CYES : CNO);
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute(NAME);
                xmlWriter.WriteValue(item.Name);
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute(ID);
                // Items whose Id is zero or negative are written but dropped by the next Refresh.
                xmlWriter.WriteValue(item.Id);
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteStartAttribute(EMAIL);
                xmlWriter.WriteValue(item.Email);
                xmlWriter.WriteEndAttribute();

                xmlWriter.WriteEndElement(); //entry
            }
            xmlWriter.WriteEndElement(); //technicians
            xmlWriter.WriteEndDocument();
            // The writer is never disposed, so this flush is what pushes buffered output into the
            // stream before it is closed.
            xmlWriter.Flush();
            fs.Close();
            fs.Dispose();
        }

        public void Refresh()
        {
            // Cleared first, so a missing file leaves an empty list rather than stale entries.
            this.Clear();

            if (!FileHelper.CheckFileExists(path, null))
            {
                return;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(path);
            XmlNodeList technicians = xmlDoc.GetElementsByTagName(CTECHNICIANS);
            string technician = CTECHNICIAN;
            for (int j = 0; j < technicians.Count; j++)
            {
                if (technicians[j].Name == CTECHNICIANS)
                {
                    XmlNodeList childnodes = technicians[j].ChildNodes;
                    for (int k = 0; k < childnodes.Count; k++)
                    {
                        if (childnodes[k].Name == technician)
                        {
                            // These defaults make an element without a usable ID or Name fail the
                            // check below.
                            Technician tech = new Technician();
                            tech.Id = -1;
                            tech.Name = String.Empty;
                            tech.Email = String.Empty;
                            tech.IsDefault = false;
                            XmlNode itemNode = childnodes[k];
                            for (int l = 0; l < itemNode.Attributes.Count; l++)
                            {
                                SelectionAttributes(itemNode, l, tech);
                            }
                            // For example, ID="0", ID="abc" (left at -1) or Name="  " all cause
                            // the entry to be skipped.
                            if (tech.Id > 0 && !String.IsNullOrEmpty(tech.Name.Trim()))
                                this.Add(tech);
                        }
                    }
                }
            }
            OnPropertyChanged(new PropertyChangedEventArgs("RefreshList"));
        }

        /// <summary>
        /// Applies one attribute to the entry, matching names case-sensitively and ignoring unknown
        /// ones. If an attribute repeats, the last ID, Name or Email wins, while IsDefault can only
        /// turn true.
        /// </summary>
        private void SelectionAttributes(XmlNode itemNode, int idx, Technician tech)
        {
            string attribute = itemNode.Attributes[idx].Name;
            if (attribute == ID)
            {
                int Id;
                if (int.TryParse(itemNode.Attributes[idx].Value, out Id))
                {
                    tech.Id = Id;
                }
            }
            else if (attribute == NAME)
            {
                tech.Name = itemNode.Attributes[idx].Value;
            }
            else if (attribute == ISDEFAULT)
            {
                // "YES" or "Yes" also count, and any other value leaves the entry not default.
                if (itemNode.Attributes[idx].Value.ToLower() == CYES)
                {
                    tech.IsDefault = true;
                }
            }
            else if (attribute == EMAIL)
            {
                tech.Email = itemNode.Attributes[idx].Value;
            }
        }
    }
}
