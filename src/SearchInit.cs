/*
 * Holds per-view search settings stored in searchinit.xml, including the last search chosen. The
 * view ID is formatted to two digits and selects a saved directory under Search. In read-only mode
 * the saved file is read directly, falling back to the global one; otherwise the saved directory
 * is copied to TempSearch and edited there. SaveSearchInit writes the last-search attributes,
 * saves the document, and moves the temp directory back; CancelSaveSearchInit discards it.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public class SearchInit
	{
		private bool readOnly;
		
		public SearchInit(int viewID, bool readOnly)
		{
			// For example, view 3 becomes "03" and 12 stays "12".
			this.ViewIDString = string.Format("{0:d2}", viewID);
			this.readOnly = readOnly;
			
			// With a null temp path both directories stay null, no path is set and no document is
			// read.
			if (!string.IsNullOrWhiteSpace(this.ViewIDString) && GlobalMethod.CYTETECTempPath != null)
			{
				this.SearchConditionTempDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, @"TempSearch");
				this.SearchConditionOriginalDirectory = Path.Combine(GlobalMethod.CYTETECTempPath, @"Search", this.ViewIDString);
			}
			if (this.readOnly)
			{
				if (!string.IsNullOrWhiteSpace(this.SearchConditionOriginalDirectory))
				{
					this.SearchInitPath = Path.Combine(this.SearchConditionOriginalDirectory, "searchinit.xml");
					if (!File.Exists(this.SearchInitPath))
						this.SearchInitPath = GlobalSearchInit.SearchInitPath;
				}
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(this.SearchConditionTempDirectory))
				{
					this.SearchInitPath = Path.Combine(this.SearchConditionTempDirectory, "searchinit.xml");
				}
				// When the view has no saved directory, a fresh temp directory is seeded from the
				// global searchinit.xml; one left over from an earlier session is deleted first.
				if (GlobalMethod.DirectoryCopy(this.SearchConditionOriginalDirectory, this.SearchConditionTempDirectory, true) == GlobalMethod.ResultType.SourceNotFound)
				{
					GlobalMethod.DirectoryDelete(this.SearchConditionTempDirectory);
					Directory.CreateDirectory(this.SearchConditionTempDirectory);
					if (File.Exists(GlobalSearchInit.SearchInitPath))
					{
						GlobalMethod.FileCopy(GlobalSearchInit.SearchInitPath, this.SearchInitPath);
					}
				}
			}
			// A missing or unreadable file yields an empty searchinit root, so the code below can
			// rely on Root.
			if (this.SearchInitPath != null)
			{
				this.SearchInitDocument = GlobalMethod.GetDocument(this.SearchInitPath);
				if (this.SearchInitDocument == null)
				{
					this.SearchInitDocument = new XDocument(new XElement("searchinit"));
				}
			}
			if (this.SearchInitDocument != null)
			{
				// Ensures a lastsearch element is attached to the document so that SaveSearchInit
				// can write attributes onto it.
				this.LastSearchElement = this.SearchInitDocument.Root.Element("lastsearch");
				if (this.LastSearchElement == null)
				{
					this.LastSearchElement = new XElement("lastsearch");
					this.SearchInitDocument.Root.Add(this.LastSearchElement);
				}
			}
			if (this.LastSearchElement != null)
			{
				this.LastSearchGroup = (string)this.LastSearchElement.Attribute("group");
				this.LastSearchPackage = (string)this.LastSearchElement.Attribute("package");
				this.LastSearchTarget = (string)this.LastSearchElement.Attribute("target");
				int wayInt;
				// For example, "1" gives Detail; a non-numeric value or one matching no WayType
				// member leaves LastSearchWay null.
				if (Int32.TryParse((string)this.LastSearchElement.Attribute("way"), out wayInt))
				{
					foreach (WayType w in Enum.GetValues(typeof(WayType)))
					{
						if (wayInt == (int)w)
						{
							this.LastSearchWay = w;
							break;
						}
					}
				}
			}
		}
		
		public string SearchConditionTempDirectory { get; private set; }
		public string SearchConditionOriginalDirectory { get; private set; }
		public string ViewIDString { get; private set; }
		public string SearchInitPath { get; private set; }
		public XDocument SearchInitDocument { get; private set; }
		public XElement LastSearchElement { get; private set; }
		public string LastSearchGroup { get; set; }
		public string LastSearchPackage { get; set; }
		public string LastSearchTarget { get; set; }
		public WayType? LastSearchWay { get; set; }
		public enum WayType
		{
			Paper = 0,
			Detail = 1,
			Number = 2
		}
		
		public void SaveSearchInit()
		{
			if (!this.readOnly)
			{
				if (this.SearchInitDocument != null)
				{
					this.LastSearchElement.SetAttributeValue("group", this.LastSearchGroup);
					this.LastSearchElement.SetAttributeValue("package", this.LastSearchPackage);
					this.LastSearchElement.SetAttributeValue("target", this.LastSearchTarget);
					// A null way is stored as an empty string, which the constructor reads back as
					// null.
					this.LastSearchElement.SetAttributeValue("way", (!this.LastSearchWay.HasValue) ? string.Empty : ((int)this.LastSearchWay.Value).ToString());
					
					GlobalMethod.SaveXDocument(this.SearchInitDocument, this.SearchInitPath);
					// The same document also overwrites the global searchinit.xml, which is the
					// read-only fallback for views without their own file.
					GlobalMethod.SaveXDocument(this.SearchInitDocument, GlobalSearchInit.SearchInitPath);
				
					// The temp directory replaces the view's saved directory, so search_info files
					// edited under it are kept.
					GlobalMethod.DirectoryMove(SearchConditionTempDirectory, this.SearchConditionOriginalDirectory, true);
				}
			}
		}
		public void CancelSaveSearchInit()
		{
			GlobalMethod.DirectoryDelete(this.SearchConditionTempDirectory);
		}
		/// <summary>
		/// Returns TempSearch\&lt;target directory&gt;\search_info.xml, or null when either part is
		/// blank; it points at the temp copy in read-only mode too.
		/// </summary>
		public string GetSearchTargetSearchInfoPath(Target searchTarget)
		{
			if (searchTarget == null)
				return null;
			if (string.IsNullOrWhiteSpace(this.SearchConditionTempDirectory) ||
					string.IsNullOrWhiteSpace(searchTarget.Directory))
				return null;

			return Path.Combine(this.SearchConditionTempDirectory, searchTarget.Directory, "search_info.xml");
		}
	}
}
