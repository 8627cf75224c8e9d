using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Renrerio.ClassLibrary.SysCoreLib.Helpers;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// Handles My Notes item in the upper right hand side of the report.
    /// Also handles the transfer of strings between MUSE and UCS.
    /// This is a List of TextSnippet objects
    /// </summary>
    public class TextSnippets : List<TextSnippet>
    {
        #region Private Consts

        const String THIS_XML_FILE_IS_A_REPRESENTATION_OF_YOUR_LIST_OF_REPORT_TEXT_ITEMS = "This xml file is a representation of your list of report text items.";
        const String TEXTSNIPPETS = "TextSnippets";
        const String TEXTITEM = "TextItem";
        const String LABEL = "Label";
        const String PROSE = "Prose";
        const String LABEL_VALUE = "label";
        const String PROSE_VALUE = "prose";

        #endregion Private Consts

        #region Private Members

        private String path;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Empty unless the instance was built from a file; Save() without an argument writes to
        /// this value.
        /// </summary>
        public String Path
        {
            get { return path; }
        }

        #endregion Public Properties

        #region Object Constructor

        /// <summary>
        /// Default constructor
        /// Instantiate an empty TextSnippets List
        /// </summary>
        public TextSnippets()
        {
            Initialize();
        }

        /// <summary>
        /// Read TextSnippets from file
        /// </summary>
        /// <param name="path">File path for TextSnippets xml file</param>
        public TextSnippets(String path)
        {
            Initialize();
            ReadSnippets(path);
            // Set only after ReadSnippets returns, so a failed load throws before any path is
            // recorded.
            this.path = path;
        }

        #endregion Object Constructor

        #region Initialize

        /// <summary>
        /// Performs initialization tasks
        /// </summary>
        private void Initialize()
        {
            path = String.Empty;
        }

        #endregion Initialize

        #region SaveTextSnippetsToXmlFile

        /// <summary>
        /// This function creates an XML document for the TextSnippets.
        /// Each child node is a TextItem with Label,Prose attributes.
        /// </summary>
        public void Save()
        {
            // For an instance made with the default constructor the path is empty, so the
            // FileStream call fails.
            SaveTextSnippets(path);
        }

        /// <summary>
        /// This function creates an XML document for the TextSnippets.
        /// Each child node is a TextItem with Label,Prose attributes.
        /// </summary>
        /// <param name="filePath">File path for TextSnippets xml file</param>
        public void Save(String filePath)
        {
            SaveTextSnippets(filePath);
        }

        private void SaveTextSnippets(String path)
        {
            XmlWriterSettings setting = new XmlWriterSettings();
            setting.Indent = true;
            setting.OmitXmlDeclaration = false;
            // Written as UTF-16, and the declaration names that encoding; readers must not assume
            // UTF-8.
            setting.Encoding = System.Text.Encoding.Unicode;

            // FileMode.Create truncates an existing file, so a failure partway through writing
            // leaves a partial file behind.
            System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create);
            System.Xml.XmlWriter w = System.Xml.XmlWriter.Create(file, setting);

            // Passing true marks the document as standalone="yes" in the declaration.
            w.WriteStartDocument(true);
            w.WriteComment(THIS_XML_FILE_IS_A_REPRESENTATION_OF_YOUR_LIST_OF_REPORT_TEXT_ITEMS);

            w.WriteStartElement(TEXTSNIPPETS);

            foreach (var t in this)
            {
                w.WriteStartElement(TEXTITEM);

                w.WriteStartAttribute(LABEL);
                w.WriteValue(t.Label);
                w.WriteEndAttribute();

                w.WriteStartAttribute(PROSE);
                w.WriteValue(t.Prose);
                w.WriteEndAttribute();

                w.WriteEndElement();
            }

            w.WriteEndElement();

            w.WriteEndDocument();

            // The flush has to come before the stream is closed, or buffered output would be lost
            // because the writer itself is never closed.
            w.Flush();

            file.Close();
            file.Dispose();

        }

        #endregion SaveTextSnippetsToXmlFile

        #region ReadTextSnippetsFromXmlFile

        /// <summary>
        /// Clears the list first, so a missing file yields an empty list instead of an error.
        /// </summary>
        private void ReadSnippets(String path)
        {
            Clear();

            if (FileHelper.CheckFileExists(path))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);

                // This matches TextSnippets elements at any depth, so several such elements have
                // their items merged in document order.
                XmlNodeList e_Nodes = doc.GetElementsByTagName(TEXTSNIPPETS);
                String s;
                for (Int32 i = 0; i < e_Nodes.Count; i++)
                {
                    if (e_Nodes[i].Name == TEXTSNIPPETS)
                    {
                        XmlNodeList cNodes = e_Nodes[i].ChildNodes;
                        s = TEXTITEM;
                        for (Int32 j = 0; j < cNodes.Count; j++)
                        {
                            // Only direct children named exactly TextItem are read; other nodes,
                            // comments included, are skipped.
                            if (cNodes[j].Name == s)
                            {
                                TextSnippet ts = new TextSnippet();

                                ts.Label = String.Empty;
                                ts.Prose = String.Empty;

                                XmlNode anode = cNodes[j];
                                for (Int32 k = 0; k < anode.Attributes.Count; k++)
                                {
                                    // Attribute names are compared case-insensitively, so "label"
                                    // and "LABEL" both load; a repeated attribute keeps the last
                                    // value.
                                    if (anode.Attributes[k].Name.ToLower() == LABEL_VALUE)
                                    { ts.Label = anode.Attributes[k].Value; }
                                    else if (anode.Attributes[k].Name.ToLower() == PROSE_VALUE)
                                    { ts.Prose = anode.Attributes[k].Value; }
                                }
                                // Items with both label and prose empty are dropped, so saving and
                                // reloading can shrink the list.
                                if (ts.Label.Length + ts.Prose.Length > 0)
                                {
                                    this.Add(ts);
                                }
                            }
                        }
                    }
                }

            }
        }

        #endregion ReadTextSnippetsFromXmlFile
    }
}
