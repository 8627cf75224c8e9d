/*
 * Lays out and copies the footer band that sits at the bottom of a page. Its height comes from the
 * design size, either as a percentage of the page height or as an absolute value, and its width is
 * fixed at the full page width. Layout positions the band and then lays out each content item
 * inside it. Clone builds a separate footer holding copies of its text items.
 */
using System;
using System.Drawing;
using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Represents the footer section of a report page
    /// </summary>
    public class PageFooter : DocContainerBase {
        #region Constructor

        /// <summary>
        /// Construct by parent document and the size
        /// </summary>
        public PageFooter(Document doc, DesignLocation location, DesignSize size)
            : base() {
            ParentObj = doc;
            designLocationUnits.XType = DesignUnit.InchesOffset;
            designLocationUnits.Left = 0;
            designLocationUnits.YType = location.YType;
            designLocationUnits.Top = location.Top;
            designSizeUnits.YType = size.YType;
            designSizeUnits.Height = size.Height;
            designSizeUnits.XType = DesignUnit.Percentage;
            designSizeUnits.Width = 100;
            ContainerTypeValue = ContainerType.Footer;
        } // PageFooter() constructor

        #endregion Constructor

        #region methods

        /// <summary>
        /// Example: with a page rectangle at Y 50, height 1000 and a 10 percent footer,
        /// footerLength is 100 and newY is 50 + 1000 - 100 = 950, so the band ends at the bottom
        /// edge of the page. A length larger than the page height throws.
        /// </summary>
        public override void Layout(Graphics grfx, RectangleF pageRect) {
            float newY;
            float footerLength;
            if (designSizeUnits.YType == DesignUnit.Percentage) {
                footerLength = pageRect.Height * designSizeUnits.Height / 100;
            } else {
                footerLength = designSizeUnits.Height;
            }
            if (footerLength  > pageRect.Height) {
                throw new System.Exception(Language.s_FooterHeightSpecification);
            }
            newY = pageRect.Top + pageRect.Height - (footerLength);
            base.Layout(grfx, new RectangleF(pageRect.X, newY, pageRect.Width, footerLength));
            // Items are laid out only after base.Layout has set the band's rectangle, because
            // LayoutItem places them against this container.
            for (int i = 0; i < Contents_.Count; i++) {
                DrawItem di = Contents_[i];
                base.LayoutItem(grfx, di, this);
            }
        } // Layout()


        public void Draw(Graphics grfx, Page drawParent) {
            base.Draw(grfx, drawParent);
        } // Draw()

        /// <summary>
        /// The constructor call casts ParentObj to Document, so cloning expects the footer to still
        /// belong to a document rather than to a page set through SetParent. Contents_ is replaced
        /// with a new list so the copy does not share its item list with the original.
        /// </summary>
        public PageFooter Clone() {
            // clone structure part
            PageFooter cloned = new PageFooter((Document)ParentObj, DesignLocation, DesignSize);
            base.Clone(cloned);
            // clone contents part
            cloned.Contents_ = new System.Collections.Generic.List<DrawItem>();
            for (int i = 0; i < Contents_.Count; i++) {
                DrawItem di = Contents_[i];
                switch (di.GetType().Name) {
                    case "TextItem":
                        // The text item is cloned and re-parented to the copied footer.
                        TextItem ti = (TextItem)((TextItem)di).Clone();
                        ti.Parent = cloned;
                        cloned.Contents_.Add(ti);
                        break;
                    case "Line":
                        break;
                    case "Table":
                        Table tfr = (Table)di;
                        break;
                    case "ImageItem":
                        break;
                } // switch(type)
            } // for(i)
            return cloned; 
        } // Clone()

        #endregion methods

        #region Non-public methods

        /// <summary>
        /// Called by the Page constructor, which replaces the document with the owning page as
        /// ParentObj.
        /// </summary>
        internal void SetParent(Page ownerPage) {
            ParentObj = ownerPage;
        } // SetParent()
        #endregion Non-public methods
    } // class PageFooter
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
