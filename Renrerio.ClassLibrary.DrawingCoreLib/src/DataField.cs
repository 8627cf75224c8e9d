namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System;

	/// <summary>
	/// A form field: a caption laid out and drawn like CaptionItem, inside a box of all four border
	/// sides. Callers turn sides off, e.g. to leave only the line to write on.
	/// </summary>
	public class DataField : CaptionItem, ICloneable
	{
		public DataField(DesignLocation location, DesignSize size, string dataContent)
			: base(location, size, dataContent)
		{
			this.Border = new BorderObject();
		}

		//Clone the instance of this item
		public new object Clone()
		{
			DataField clonedItem = (DataField)this.MemberwiseClone();
			// The inherited Clone(target) copies fonts, brushes and pens, so they are not shared.
			this.Clone(clonedItem);
			return clonedItem;
		}
	}
}
