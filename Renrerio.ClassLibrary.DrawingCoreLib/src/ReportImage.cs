using System;
using System.Drawing;
using System.IO;

namespace Renrerio.ClassLibrary.DrawingCoreLib {
    /// <summary>
    /// Represents the a graphica image.
    /// </summary>
    public class ReportImage : DrawItem, ICloneable {

        #region Instance members

        /// <summary>
        /// When no explicit size is given, the natural image size is taken from its pixel count and
        /// resolution.
        /// </summary>
        private Image image;    // the dimensions of the image is the default size
        // shape clipped due to image taller than available size
        private bool clipImage; 
        private bool usePoint;
        #endregion Instance members

        #region constructors

        /// <summary>
        /// Intitalize the image
        /// </summary>
        public ReportImage() {
            clipImage = false;
            usePoint = false;
            image = null;
            parentDrawItem = null;
            isGridPosItem = true;
            // Images do not ask for row height or container width, unlike lines.
            this.wantYHeight = this.wantXContainer = false;
        } // ReportImage() constructor

        /// <summary>
        /// Intitalize the image by assigning the dimesions.
        /// </summary>
        public ReportImage(DesignLocation location, DesignSize size,  
                                Stream stream) : this(location, stream) {  
            designSizeItem = size;
        } // ReportImage() constructor

        /// <summary>
        /// Intitalize the image by assigning the dimesions.
        /// </summary>
        public ReportImage(DesignLocation location, Stream stream) : this(stream) {
            designLocationItem = location;
        } // ReportImage() constructor

        /// <summary>
        /// Intitalize the image from a stream
        /// </summary>
        public ReportImage(Stream stream) : this() {
            image = Image.FromStream(stream);
        } // ReportImage() constructor

        /// <summary>
        /// Intitalize the shape by assigning the dimesions.
        /// </summary>
        public ReportImage(DesignLocation location, DesignSize size, 
                                    string fileName) : this(location, fileName) {
            designSizeItem = size;
        } // ReportImage() constructor

        /// <summary>
        /// Intitalize the shape by assigning the dimesions.
        /// </summary>
        public ReportImage(DesignLocation location, string fileName) : this(fileName) {
            designLocationItem = location;
        } // ReportImage() constructor
        
        /// <summary>
        /// intialize with a file name
        /// </summary>
        public ReportImage(string fileName) : this() {
            image = Image.FromFile(fileName);
        } // ReportImage() constructor

        #endregion constructors

        #region properties
        
        /// <summary>
        /// the graphical image object (Get/Set)
        /// </summary>
        public Image GraphicalImage {
            set { image = value; }
            get { return image; }
        }
        #endregion properties

        #region methods

        /// <summary>
        /// Set the location of the graphical image.
        /// </summary>
        ///       
        internal override int Layout(Graphics grfx, DocContainerBase container) {
            float imgWidth = this.GetExplicitWidth(container);
            float imgHeight = this.GetExplicitHeight(container);
            if (image != null) {
                // the user did not specify a width for the image so base width on the
                // actual width of the image but do not allow to exceed the needed space.
                if (imgWidth == 0) {
                    // Pixels divided by DPI times the page scale give page units. For example, 300
                    // px at 100 DPI with scale 1 gives 3 units, capped to the container width.
                    imgWidth = image.Width / (image.HorizontalResolution * grfx.PageScale);
                    if (imgWidth > container.DrawRect.Width) {
                        imgWidth = container.DrawRect.Width;
                    }
                }
                // the user did not specify a height for the image so base heigh on the
                // actual height of the image but do not allow to exceed the needed space.                
                if (imgHeight == 0) {
                    imgHeight = image.Height / (image.VerticalResolution * grfx.PageScale); ;
                    if (imgHeight > container.DrawRect.Height) {
                        imgHeight = container.DrawRect.Height;
                    }
                }
            }
            int retValue = 0;
            bool loop = true;
            // When isGridPosItem is false, the rectangle is not recomputed here and the previous
            // drawRectangle is used.
            if (isGridPosItem) {
                // the image was read-in without a width and height so set
                // both to default to image resolution to determine size of image.
                clipImage = false;
                // width or height is specified in the design setup
                while (loop) {
                    drawRectangle = new RectangleF(GetXGrid(container), GetYGrid(container), 
                                                                imgWidth, imgHeight);
                    // A negative result is how far the item runs past the container edge, and it
                    // is used below to trim the rectangle.
                    float xSpace = container.QueryHorizantal(drawRectangle.X, drawRectangle.Width);
                    float ySpace = container.QueryVertical(drawRectangle.Y, drawRectangle.Height);
                    if (xSpace >= 0 && ySpace >= 0) {
                        break;
                    } else if (xSpace < 0) {
                        usePoint = false;
                        // An image placed relative to the current position moves to the next row
                        // and tries again; a fixed position is clipped instead.
                        if (designLocationItem.XType == DesignUnit.InchesCurrent) {
                            container.AdvanceGridPos();
                            // Once the rows run out, it returns -2 with an empty rectangle so the
                            // caller moves the image to the next page.
                            if (container.IsYOverflow) {
                                retValue = -2;
                                drawRectangle.Size = new SizeF(0, 0);
                                return retValue;
                            }
                            continue;
                        } else {
                            clipImage = true;
                            // Width shrinks by the overflow. For example, a width of 4 with xSpace
                            // of -1 gives 3.
                            drawRectangle.Size = new SizeF(drawRectangle.Width + xSpace, drawRectangle.Height);
                            break;
                        }
                    } else {
                        usePoint = false;
                        // Vertical overflow with any relative coordinate defers the image to the
                        // next page, while a fully fixed image is cut to the remaining height.
                        if (designLocationItem.XType == DesignUnit.InchesCurrent ||
                            designLocationItem.YType == DesignUnit.InchesCurrent) {     
                            retValue = -2;
                            drawRectangle.Size = new SizeF(0, 0);
                            return retValue;
                        } else {
                            clipImage = true;
                            drawRectangle.Size = new SizeF(drawRectangle.Width, drawRectangle.Height + ySpace);
                            break;
                        }
                    }
                }
            } 
            // The grid advances even for a clipped image, so later items follow its trimmed
            // rectangle.
            container.AdvanceGridPos(this);
            return retValue;
        } // Layout()

        /// <summary>
        /// Draw the item to the sheet or page
        /// </summary>
        public override void Draw(Graphics grfx, DocContainerBase drawParent) {
            if (usePoint) {
                grfx.DrawImage(image, drawRectangle.Location);
            } else {
                // A clipped image is drawn at its location with no target rectangle, so it keeps
                // its natural size instead of being squeezed into the trimmed area.
                if (clipImage) {
                    grfx.DrawImage(image, drawRectangle.Location);
                } else {
                    grfx.DrawImage(image, drawRectangle);
                }
            }
        } // Draw()
        #endregion methods

        #region ICloneable Members

        /// <summary>
        /// Clone() is a shallow copy of the ReportImage, except for the shared the image.
        /// </summary>
        /// <returns></returns>
        public object Clone() {
            // The clone shares the same Image instance, so disposing it affects both copies.
            ReportImage cloned = new ReportImage();
            cloned.GraphicalImage = image;
            Clone(cloned);
            return cloned;
        }

        #endregion
    } // class ReportImage
} // Renrerio.ClassLibrary.DrawingCoreLib
