/*
 * Lays out and copies the header band at the top of a page. The band's height comes from the
 * design size, either as a percentage of the page height or as an absolute value, and its width is
 * fixed at 100 percent. Layout must place the band before its items. Clone produces a separate
 * header whose item list holds clones re-parented to the copy.
 */
using System;
using System.Drawing;
using Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Represents the header section of a report page 
    /// </summary>
    public class PageHeader : DocContainerBase {
        #region Constructor

        /// <summary>
        /// Construct by parent document
        /// </summary>
        public PageHeader(Document doc, DesignSize size) : base() {
            ParentObj = doc;
            designSizeUnits.YType = size.YType;
            designSizeUnits.Height = size.Height;
            designSizeUnits.XType = DesignUnit.Percentage;
            designSizeUnits.Width = 100;
            ContainerTypeValue = ContainerType.Header;
        } // PageHeader() constructor

        #endregion Constructor

        #region methods

        /// <summary>
        /// Example: a page rectangle at Y 50 with height 800 and a 5 percent header gives
        /// headerLength 40, so the band spans Y 50 to 90, and PageBody then starts the body at 90.
        /// A length larger than the page height throws.
        /// </summary>
        public override void Layout(Graphics grfx, RectangleF pageRect) {
            float headerLength;
            if (designSizeUnits.YType == DesignUnit.Percentage) {
                headerLength = pageRect.Height * designSizeUnits.Height / 100;
            } else {
                headerLength = designSizeUnits.Height;
            }
            if (headerLength > pageRect.Height) {
                throw new System.Exception(Language.s_HeaderHeightSpecification);
            }
            base.Layout(grfx, new RectangleF(pageRect.X, pageRect.Y, 
                                                         pageRect.Width, headerLength));
            // LayoutItem runs after base.Layout so that items are positioned within the band's
            // computed rectangle.
            for (int i = 0; i < Contents_.Count; i++) {
                DrawItem di = Contents_[i];
                base.LayoutItem(grfx, di, this);
            }
        } // Layout()


        public override void Draw(Graphics grfx, DocContainerBase drawParent) {
            base.Draw(grfx, drawParent);
        } // Draw()

        /// <summary>
        /// Called by the Page constructor, which replaces the document with the owning page as
        /// ParentObj.
        /// </summary>
        internal void SetParent(Page ownerPage) {
            ParentObj = ownerPage;
        } // SetParent()

        /// <summary>
        /// As with the footer, the cast to Document expects ParentObj to still be the document, not
        /// a page set through SetParent. The is-checks run in order, so an item that matches more
        /// than one type is handled by the first matching branch.
        /// </summary>
        public PageHeader Clone() {
            // clone structure part
            PageHeader cloned = new PageHeader((Document)ParentObj, DesignSize);
            base.Clone(cloned);
            // clone contents part
            cloned.Contents_ = new System.Collections.Generic.List<DrawItem>();
            for (int i = 0; i < Contents_.Count; i++) {
                DrawItem di = Contents_[i];
                if (di is TextItem) {
                    // Each handled item type is cloned through its own Clone and given the copy as
                    // its Parent, so its layout measures against the copied header.
                    TextItem ti = (TextItem)((TextItem)di).Clone();
                    ti.Parent = cloned;
                    cloned.Contents_.Add(ti);
                } else if (di is DataField) {
                    DataField df = (DataField)((DataField)di).Clone();
                    df.Parent = cloned;
                    cloned.Contents_.Add(df);
                } else if (di is CheckBoxItem) {
                    CheckBoxItem cbi = (CheckBoxItem)((CheckBoxItem)di).Clone();
                    cbi.Parent = cloned;
                    cloned.Contents_.Add(cbi);
                } else if (di is CaptionItem) {
                    CaptionItem ci = (CaptionItem)((CaptionItem)di).Clone();
                    ci.Parent = cloned;
                    cloned.Contents_.Add(ci);
                } else if (di is Line) {
                    Line line = (Line)((Line)di).Clone();
                    line.Parent = cloned;
                    cloned.Contents_.Add(line);
                } else if (di is Table) {
                    Table tfr = (Table)di;
                } else if (di is ReportImage) {
                    ReportImage ri = (ReportImage)di;
                } 
            } // for(i)
            return cloned; 
        } // Clone()
        #endregion methods
    } // class PageHeader
} // namespace Renrerio.ClassLibrary.DrawingCoreLib
