using System.Drawing;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Page Break forces the end of the current page and starts
    /// a new page.
    /// </summary>
    public class PageBreak : DrawItem {

        #region constructors

        /// <summary>
        /// Page break constructor
        /// </summary>
        public PageBreak() {
        } // PageBreak()

        #endregion constructors

        #region methods

        /// <summary>
        /// Draw the PageBreak to the sheet or page
        /// </summary>
        public override void Draw(Graphics grfx, DocContainerBase drawParent) {
            // do nothing, drawing logic is specialized in Page.Body and Page.Footer
        } // Draw()
        
        #endregion methods

    } // class PageBreak
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
