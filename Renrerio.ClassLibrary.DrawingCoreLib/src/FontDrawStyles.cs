/*
 * Looks up named FontDrawStyle entries stored in a Hashtable keyed by style name.
 */
namespace Renrerio.ClassLibrary.DrawingCoreLib
{
	using System.Collections;

	public class FontDrawStyles
	{
		private Hashtable fontStyles;

		public FontDrawStyles()
		{
			this.fontStyles = new Hashtable();
		}

		public FontDrawStyle this[string styleName]
		{
			get
			{
				return (FontDrawStyle)this.fontStyles[styleName];
			}
		}
	}
}
