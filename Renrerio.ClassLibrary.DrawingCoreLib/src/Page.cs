/*
 * Represents one printed page made of an optional header, an optional footer and a body that the
 * page creates for itself. The constructor re-parents the header and footer to the page. Layout
 * must run before Draw so that every section has its rectangle. Layout sizes the header and footer
 * before the body, because the body takes its area from what they occupy.
 */
using System.Drawing;


namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    /// <summary>
    /// Represents the sheet or page that has Header, Footer, optional Overflow header, and optional Overflow footer
    /// </summary>
    public class Page : DocContainerBase
    {
        #region Instance members

        private Document parent;
        private PageHeader header;
        private PageBody body;
        private PageFooter footer;
        private int pageNbr;    // the easier thing to do is to have a pageNbr variable instead of computing on the fly

        #endregion Instance members

        #region constructor

        /// <summary>
        /// Header and footer may be null. When they are given, SetParent replaces the document with
        /// this page as their parent. The page number is stored as passed, not computed.
        /// </summary>
        public Page(Document doc, PageHeader header, 
            PageFooter footer, int pageNbr) : base() {
			parent = doc;
            ParentObj = doc;
			this.header = header;
            if (header != null) {
                header.SetParent(this);
            }
            this.footer = footer;
            if (footer != null) {
                footer.SetParent(this);
            }
            body = new PageBody(this);
            this.pageNbr = pageNbr;
            ContainerTypeValue = ContainerType.Page;
        } // Page() constructor

        #endregion constructor


        #region methods

        /// <summary>
        /// The order matters: PageBody.Layout reads Header.DrawRect and Footer.DrawRect, so laying
        /// out the body first would place it using stale header and footer rectangles.
        /// </summary>
        public override void Layout(Graphics grfx, RectangleF pageRect) {
            drawRectangle = pageRect;
            if (header != null) {
                header.Layout(grfx, pageRect);
            }
            if (footer != null) {
                footer.Layout(grfx, pageRect);
            }
            body.Layout(grfx, pageRect);
        } // Layout()

        public void Draw(Graphics grfx) {
            if (header != null) {
                header.Draw(grfx, this);
            }
            if (footer != null) {
                footer.Draw(grfx, this);
            }
            body.Draw(grfx, this);
        } // Draw()
        #endregion methods
        #region Properties

        public Document Parent {
            get { return parent; }
        }

        public PageHeader Header {
            get { return header; }
        }

        public PageFooter Footer {
            get { return footer; }
        }

        public PageBody Body {
            get { return body; }
        }

        public int PageNbr {
            get { return pageNbr; }
        }

        /// <summary>
        /// Reads the total from the owning document.
        /// </summary>
        public int PagesCount {
            get { return Parent.PagesCount; }
        }

        #endregion Properties

    } // class Page
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
