using System;
using System.Drawing;
using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;


namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Represents the body of the page which is the region between the header
    /// and footer
    /// </summary>
    public class PageBody : DocContainerBase {
        #region Instance members

        private Page parent;

        #endregion Instance members

        #region Constructor

        /// <summary>
        /// Construct by parent page
        /// </summary>
        public PageBody(Page page) : base() {
            parent = page;
            ParentObj = page;
            designLocationUnits.XType = DesignUnit.InchesOffset;
            designLocationUnits.Left = 0;
            designLocationUnits.YType = DesignUnit.InchesOffset;
            designLocationUnits.Top = 0;
            designSizeUnits.XType = DesignUnit.Percentage;
            designSizeUnits.Width = 100;
            designSizeUnits.YType = DesignUnit.InchesOffset;
            ContainerTypeValue = ContainerType.Body;
        } // PageBody() constructor

        #endregion Constructor

        #region methods

        /// <summary>
        /// Depends on the header and footer having been laid out for this page, since their
        /// DrawRect values set the body rectangle.
        /// </summary>
        public override void Layout(Graphics grfx, RectangleF pageRect) {
            RectangleF bodyRect = new RectangleF(pageRect.Location, pageRect.Size);
            // if a header is assigned, adjust starting point and reduce body vertical size accordingly
            if (parent.Header != null) {
                // The body starts right below the header. For example, a header at Y 0.5 with
                // height 1 gives a body top of 1.5.
                bodyRect.Y = parent.Header.DrawRect.Y + parent.Header.DrawRect.Height;
                bodyRect.Height = bodyRect.Height - parent.Header.DrawRect.Height;
            }
            // if a footer is assigned, reduce body vertical size accordingly
            if (parent.Footer != null) {
                bodyRect.Height = bodyRect.Height - parent.Footer.DrawRect.Height;
            }
            // This only trips if the header or footer heights were negative, since subtracting
            // positive heights can only shrink the body.
            if (bodyRect.Height > pageRect.Height) {
                throw new System.Exception(Language.s_BodyHeightSpecificationExceeds);
            }

            base.Layout(grfx, bodyRect);
        } // Layout()

        // this.Layout() with just current draw item to layout.
        public int Layout(Graphics grfx, DrawItem drawItem) {
            int retStatus = 0;
            drawItem.Parent = this;
            // if item is a page-break then just add to contents for Draw() method
            if (drawItem is PageBreak) {
                // A page break is kept in the contents without layout so the caller can end the
                // page at this position.
                Contents_.Add(drawItem);
                retStatus = -1;
            } else {
                retStatus = LayoutItem(grfx, drawItem, this);
                // skip the item that caused the X/Y Overflow (later duplicate the header)
                if (retStatus != -2) {
                    // An item that overflowed (-2) is left out so it can be laid out again on the
                    // next page.
                    Contents_.Add(drawItem);
                }
            }
            return retStatus;
        } // Layout()

        #endregion methods

        #region Properties

        public Page Parent {
            get { return parent; }
        }

        #endregion Properties


    } // class PageBody
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
