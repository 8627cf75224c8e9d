/*
 * Records one segment of a table: the row range it covers, where it is drawn and how large it is,
 * the heights of its header, body and footer, whether more segments follow, and its container.
 * Every number starts at zero and the more-segments flag starts at false.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System.Drawing;

	internal class TableSegment
	{
		//Row range covered by this segment
		internal int LowerBound;
		internal int UpperBound;

		//Placement of this segment
		internal PointF DrawLocation;
		internal SizeF DrawSize;
		internal float HeaderHeight;
		internal float BodyHeight;
		internal float FooterHeight;
		internal bool HasMoreSegments;
		internal DocContainerBase Container;

		internal TableSegment(DocContainerBase container)
		{
			this.LowerBound = 0;
			this.UpperBound = 0;
			this.DrawLocation = new PointF(0, 0);
			this.DrawSize = new SizeF(0, 0);
			this.HeaderHeight = 0f;
			this.BodyHeight = 0f;
			this.FooterHeight = 0f;
			this.HasMoreSegments = false;
			this.Container = container;
		}
	}
}
