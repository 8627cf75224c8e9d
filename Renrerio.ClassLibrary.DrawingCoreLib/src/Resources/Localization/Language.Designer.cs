namespace Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization {
	/// <summary>
	///   A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	public class Language {
		private static global::System.Resources.ResourceManager resourceMan;
		private static global::System.Globalization.CultureInfo resourceCulture;

		internal Language() {
		}

		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new global::System.Resources.ResourceManager("Renrerio.ClassLibrary.DrawingCoreLib.Resources.Localization.Language", typeof(Language).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		public static global::System.Globalization.CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>
		///   Looks up a localized string similar to Attempt to get the height of a table cell before it was measured.
		/// </summary>
		public static string s_AttemptGetHeight {
			get {
				return ResourceManager.GetString("s_AttemptGetHeight", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Attempt to publish the document before its layout is complete.
		/// </summary>
		public static string s_AttemptPublishDocument {
			get {
				return ResourceManager.GetString("s_AttemptPublishDocument", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to Attempt to retrieve the container item at index 
		/// </summary>
		public static string s_AttemptRetrieveContainer {
			get {
				return ResourceManager.GetString("s_AttemptRetrieveContainer", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The page body height exceeds the page height.
		/// </summary>
		public static string s_BodyHeightSpecificationExceeds {
			get {
				return ResourceManager.GetString("s_BodyHeightSpecificationExceeds", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to A caption item without text requires an explicit width.
		/// </summary>
		public static string s_CaptionItemRequiresExplicit {
			get {
				return ResourceManager.GetString("s_CaptionItemRequiresExplicit", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The cell spacing may not be negative.
		/// </summary>
		public static string s_CellSpacingValue {
			get {
				return ResourceManager.GetString("s_CellSpacingValue", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The page footer height exceeds the page height.
		/// </summary>
		public static string s_FooterHeightSpecification {
			get {
				return ResourceManager.GetString("s_FooterHeightSpecification", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The page header height exceeds the page height.
		/// </summary>
		public static string s_HeaderHeightSpecification {
			get {
				return ResourceManager.GetString("s_HeaderHeightSpecification", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to The item does not fit on a line: 
		/// </summary>
		public static string s_ItemNotFitLine {
			get {
				return ResourceManager.GetString("s_ItemNotFitLine", resourceCulture);
			}
		}

		/// <summary>
		///   Looks up a localized string similar to , which is out of range.
		/// </summary>
		public static string s_OutRange {
			get {
				return ResourceManager.GetString("s_OutRange", resourceCulture);
			}
		}
	}
}
