using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using P = Renrerio.ClassLibrary.DrawingCoreLib.Resources;

namespace Renrerio.ClassLibrary.DrawingCoreLib
{
    /// <summary>
    /// Document container hosts the set of pages comprising the document.
    /// </summary>
    public class Document : DocContainerBase
    {
        private String title;                   // Document title (optional)
        private DateTime createdOn;             // Document date
        private SizeF pageSize;                 // Page size in inches
        private Margins margins;                // Printable area bounds, e.g. used for page breaks
        private PageHeader hdrFirstPage;        // Define alternate page header on just the first page
        private PageHeader hdrPages;            // Define page header on all pages, e.g. copied to each page
        private PageFooter ftrFirstPage;        // Define document footer of just the first page
        private PageFooter ftrPages;            // Define a footer for all pages
        private bool layoutCompleted;           // True if entire document has completed layout (pagination)
        private GraphicsUnit graphicsUnit;      // Device Logical Units for Layout and Drawing (we use Inches)
        private float pageScale;                // Unit of Measue Multiplier for position calculations (scale factor)
        private RectangleF pageRect;            // Page area Printable Area column 0, page rectangle columns 1-4
        private List<Page> pages;               // List of document pages comprising the entire document
        private FontDrawStyles fontDrawStyles;  // Define named collection of shared font drawing styles

        /// <summary>
        /// The margins come from the caller and are read again by every Layout call, so changing
        /// them afterwards changes the printable rectangle of the next layout.
        /// </summary>
        public Document(float pageWidth, float pageHeight, Margins margins)
        {
            graphicsUnit = GraphicsUnit.Inch;
            // PageScale 0.01 with GraphicsUnit.Inch makes one logical unit a hundredth of an inch,
            // so page size and margins are given in hundredths of an inch. For example, 850 by
            // 1100 is a letter-size page.
            pageScale = 0.01f;
            pageSize = new SizeF(pageWidth, pageHeight);
            this.margins = margins;
            title = string.Empty;
            createdOn = DateTime.Now;
            hdrFirstPage = null;                // Just page 1 header
            hdrPages = null;                // All page header
            ftrFirstPage = null;                // Just page 1 footer
            ftrPages = null;                 // All page footer
            defaultFontFace = "Arial";      // base font
            defaultFontSize = 10f;
            fontDrawStyles = new FontDrawStyles();
            layoutCompleted = false;
            pages = new List<Page>();
            ContainerTypeValue = ContainerType.Doc;
        }

        //////////////////////////////////////////////
        // Public Properties
        //////////////////////////////////////////////

        /// <summary>Header definition for page 1 if different</summary>
        public PageHeader HeaderPage1
        {
            get { return hdrFirstPage; }
            set
            {
                // A null value throws here before the field is assigned, so a header can't be
                // cleared through this setter.
                value.ParentObj = this;
                hdrFirstPage = value;
            }
        }

        /// <summary>Header definition for all pages incl 1 (if no 1st page header defined)</summary>
        public PageHeader HeaderPages
        {
            get { return hdrPages; }
            set
            {
                // The parent must be set before the header is cloned onto pages, because each
                // clone copies ParentObj and font and colour lookups walk up through it.
                value.ParentObj = this;
                hdrPages = value;
            }
        }

        /// <summary>Footer definition for all pages</summary>
        public PageFooter FooterPages
        {
            get { return ftrPages; }
            set
            {
                // Like the header setters, a null value throws before the field changes.
                value.ParentObj = this;
                ftrPages = value;
            }
        }

        /// <summary>Num pages which just got laid out. Valid after Layout completed.</summary>
        public int PagesCount { get { return pages.Count; } }

        //////////////////////////////////////////////
        // Public Methods
        //////////////////////////////////////////////

        /// <summary>Layout document by repetitively processing each document content.
        /// A System.Drawing.Graphics object is typically created as result of the
        /// "PrintEventArgs.Graphics" parameter supplied in a normal "PrintPage" event handler.
        /// If this exception is thrown, the Document instance must be abandoned.
        /// because the Layout operation is only semi-complete.
        /// </summary>
        /// <param name="grfx">System.Drawing.Graphics which identifies Output device graphics handle.</param> 
        public void Layout(Graphics grfx)
        {
            // The flag is cleared first, so a Layout that throws partway leaves Draw refusing to
            // run instead of drawing a half-built page list.
            layoutCompleted = false;
            pages.Clear();
            // Unit and scale must be set on the Graphics before any measuring, or text sizes come
            // back in device units that don't match the page rectangle.
            grfx.PageUnit = graphicsUnit;
            grfx.PageScale = pageScale;

            // Create "Page" which is constrained within "Printable Area" and not body or header or footer
            pageRect = new RectangleF(
                margins.Left, margins.Top,           // X, Y of Printable area
                pageSize.Width - (margins.Left + margins.Right),     // visible width
                pageSize.Height - (margins.Top + margins.Bottom));   // visible height

            // The loop never uses pageNbr, because NewPageSignalled works out the number from
            // pages.Count.
            int pageNbr = 1;
            bool newPage = true;        // Signal to create a new page including header/footer
            Page page = null;
            DrawItem drawItem = null;
            bool processSplit = false;
            int splitPos = -1;

            // The callees move i backward or forward (split, combine, backup), so one document
            // item can be visited more than once. An empty document lays out with zero pages.
            for (int i = 0; i < this.Count; i++)
            {
                if (newPage)
                {
                    // Create new page if block too large.  Block is held for next new page
                    page = NewPageSignalled(grfx, ref newPage, pageNbr, page);
                }

                // After a split, the same index is visited again, and the remainder of the
                // previous TextItem is laid out instead of this[i]. The remainder comes from
                // Bifurcate at splitPos.
                if (!processSplit)
                    drawItem = this[i];
                else if (drawItem is TextItem)
                    drawItem = ((TextItem)drawItem).Bifurcate(splitPos);
                // The flag is cleared so that only one remainder is taken per signalled split. A
                // new split needs a new positive return from SetBodyContainer.
                processSplit = false;

                // A null remainder from Bifurcate skips layout for this pass, and newPage stays as
                // it was.
                if (drawItem != null)
                {
                    // Layout each item in document content collection
                    splitPos = SetBodyContainer(grfx, drawItem, page,
                                                ref i, ref newPage, ref processSplit);
                }
            }
            layoutCompleted = true;
        }

        /// <summary>
        /// Create a new page and return the new page handle.  The newPage handle determines
        /// whether to include the header/footer.  We also copy header and footer from "any pages"
        /// into the new page instance.
        /// </summary>
        /// <param name="grfx">Graphics context to layout the content for device mediaa</param>
        /// <param name="isNewPage">True to use First page header.  Output is false once used</param>
        /// <param name="pageNbr">Page 1 based sequence  number</param>
        /// <param name="curPage">Current page context (being filled) 'null' for first page</param>
        /// <returns>New page instance</returns>
        private Page NewPageSignalled(Graphics grfx, ref Boolean isNewPage,
                                      int pageNbr, Page curPage)
        {
            PageHeader pageHeader = null;
            PageFooter pageFooter = null;
            // The passed pageNbr is overwritten, so numbering always follows pages already built
            // and can't drift from the list.
            pageNbr = pages.Count + 1;

            // Create new page if block too large.  Block is held for next new page
            if (pageNbr == 1)
            {
                pageHeader = SetHeaderContainer(pageHeader);
                pageFooter = SetFooterContainer(pageFooter);
            }
            else
            {
                // Each page gets its own clone, so the layout of one page's header can't move
                // positions stored in another page's header.
                if (hdrPages != null)
                    pageHeader = hdrPages.Clone();

                if (ftrPages != null)
                    pageFooter = ftrPages.Clone();
            }

            curPage = new Page(this, pageHeader, pageFooter, pageNbr);
            // The page is laid out before being added, so the body area is already reduced by the
            // header and footer when items are placed.
            curPage.Layout(grfx, pageRect);
            pages.Add(curPage);
            isNewPage = false;
            return curPage;
        }

        /// <summary>
        /// Add the drawItem to the page body. Check for new page and backup as necessary.
        /// </summary>
        /// <param name="grfx">Graphics context to layout the content for device mediaa</param>
        /// <param name="drawItem">Next item to add to container</param>
        /// <param name="curPage">Page to add item</param>
        /// <param name="i">Next item in doc sequence (pass backup index)</param>
        /// <param name="isNewPage">Signal new page is necessary</param>
        /// <param name="processSplit">Signal Textitem value must be split because it overflows current page.</param>
        /// <returns>Character position code for reason for new page processing</returns>
        private int SetBodyContainer(Graphics grfx, DrawItem drawItem, Page curPage,
                                            ref int i, ref bool isNewPage, ref bool processSplit)
        {
            int pagePos;
            // Parent is set before Layout, because layout and the font and colour lookups resolve
            // through the page body.
            drawItem.Parent = curPage.Body;
            pagePos = curPage.Body.Layout(grfx, drawItem);
            // A split position from 1 to 119 counts as a short overflow. If the item before it is
            // a short TextItem (under 90 characters) marked PgBreakBefore, the result is turned
            // into the -2 backup path instead of a split. The check i >= 1 keeps this[i - 1] in
            // range.
            if (pagePos > 0 && pagePos < 120 && i >= 1 && this[i] is TextItem && this[i - 1] is TextItem)
            {
                // next line would overflow page.  Are the two lines short and could be combined?
                TextItem prevTextItem = this[i - 1] as TextItem;
                if (prevTextItem.PgBreakBefore && prevTextItem.Text.Length < 90)
                {    // combine the short line with previous text item.
                    // i is incremented here, and BackupToPrevItem then decrements it at least
                    // once, so the net movement depends on how far that backup walks.
                    i++;
                    pagePos = -2;
                }
            }
            // Result codes: -1 means move the whole item to a new page; a positive value is the
            // character position to split the TextItem at; -2 means back up to an earlier
            // TextItem; 0 means the item fit.
            if (pagePos == -1)          // New page, - don't split
            {
                isNewPage = true;
            }
            else if (pagePos > 0)      // New page, - split TextItem  
            {
                // i is decremented so the loop's i++ comes back to the same index, where
                // processSplit picks up the remainder.
                i--;            // Out of new page, - backup
                processSplit = true;
                isNewPage = true;
            }
            else if (pagePos == -2)     // New page Signalled use orphan text item for next page
            {
                isNewPage = BackupToPrevItem(curPage, ref i);
            }

            return pagePos;
        }

        /// <summary>
        /// Copy the doc type footer to the page footer.
        /// </summary>
        /// <param name="pageFooter">Prior copy of footer if any</param>
        /// <returns>New page footer</returns>
        private PageFooter SetFooterContainer(PageFooter pageFooter)
        {
            // The first-page footer wins over the all-pages footer. The incoming value is returned
            // unchanged when neither is defined.
            if (ftrFirstPage != null)
                pageFooter = ftrFirstPage.Clone();
            else if (ftrPages != null)
                pageFooter = ftrPages.Clone();
            return pageFooter;
        }

        /// <summary>
        /// Copy the doc type header to the page header.
        /// </summary>
        /// <param name="pageHeader">Prior copy of header if any</param>
        /// <returns>New page header</returns>
        private PageHeader SetHeaderContainer(PageHeader pageHeader)
        {
            // The first-page header wins over the all-pages header. The incoming value is returned
            // unchanged when neither is defined.
            if (hdrFirstPage != null)
                pageHeader = hdrFirstPage.Clone();
            else if (hdrPages != null)
                pageHeader = hdrPages.Clone();
            return pageHeader;
        }

        /// <summary>
        /// When a new page is requested by the current draw item, the suggested position pos
        /// gets textitem may have caused it, e.g. heading line atop page end.  Backup to
        /// position previous textItem item if necessary.
        /// </summary>
        /// <param name="curPage">Page to add item</param>
        /// <param name="i">Next item in doc sequence (pass backup index)</param>
        /// <returns>True if a new page is needed, else draw item advances to next line</returns>
        private bool BackupToPrevItem(Page curPage, ref int i)
        {
            bool isNewPage;
            bool breakAvailable = false;
            // The walk starts one item back. The loop needs both this[i] and this[i - 1] to be
            // TextItems and stops at i == 0, so it never reads below index 0.
            i--;
            isNewPage = true;       // Force a page break.  New page content with request header.
            // Each step restores the body grid cursor to where the item started and drops the last
            // laid-out content, so those items are laid out again on the new page.
            while (i > 0 && this[i] is TextItem && this[i - 1] is TextItem)
            {  // Backup to the previous TextItem delivery position
                // A run of KeepTogether or PgBreakBefore items is moved as a group. The walk stops
                // one item after the first PgBreakBefore it meets, so that item also goes to the
                // new page.
                if (((TextItem)this[i]).PgBreakBefore || ((TextItem)this[i]).KeepTogether)
                {
                    curPage.Body.GridPos = ((TextItem)this[i]).BeforeGridRect;
                    if (curPage.Body.Contents_.Count > 0)
                        curPage.Body.Contents_.RemoveAt(curPage.Body.Contents_.Count - 1);
                    if (((TextItem)this[i]).PgBreakBefore)
                        breakAvailable = true;
                    i--;
                    if (breakAvailable) break;
                    if (((TextItem)this[i]).PgBreakBefore)
                        breakAvailable = true;
                }
                else
                {
                    // A plain item longer than 3000 characters stops the walk, so very long text
                    // isn't pulled back and laid out again. An item within that limit is moved
                    // back once, and then the walk ends.
                    if (((TextItem)this[i]).Text.Length > 3000) break;  // Prevent long resume
                    curPage.Body.GridPos = ((TextItem)this[i]).BeforeGridRect;
                    if (curPage.Body.Contents_.Count > 0)
                        curPage.Body.Contents_.RemoveAt(curPage.Body.Contents_.Count - 1);
                    i--;
                    breakAvailable = true;
                    break;
                }
            }
            // The result is always true, so every backup forces a new page.
            return isNewPage;
        }


        /// <summary>
        /// Use this method to perform the actual drawing of documents for printing, previewing. etc.
        /// </summary>
        /// <param name="grfx">Graphics device scaled appropriately for the device.</param>
        /// <param name="pageNbr">Page nbr to draw 1 to PagesCount</param>
        /// <returns>True if more document exist to write after.</returns>
        public bool Draw(Graphics grfx, int pageNbr)
        {
            if (layoutCompleted)
            {
                // Page numbers are 1-based. A number above PagesCount draws nothing and returns
                // false. A value of 0 or less throws when indexing the list.
                if (pageNbr <= pages.Count)
                    pages[pageNbr - 1].Draw(grfx);
                // The return value fits PrintPageEventArgs.HasMorePages: it is true while pages
                // remain after this one.
                return pageNbr < pages.Count;
            }
            // Drawing before a complete Layout is refused, because page contents and rectangles
            // are only valid after full pagination.
            throw new Exception(P.Localization.Language.s_AttemptPublishDocument);
        }
    }
}
