using System;

namespace Renrerio.ClassLibrary.SLDataStore
{
    /// <summary>
    /// A single report text item with a label and its prose.
    /// </summary>
    public class TextSnippet
    {
        #region Public Property Members

        /// <summary>
        /// Both values are written as XML attributes and become empty strings when read back if
        /// absent.
        /// </summary>
        public String Label { get; set; }
        public String Prose { get; set; }

        #endregion Public Property Members
    }
}
