/*
 * Stores window, pane and preview window sizes in an XML file under the application path. The file
 * is read lazily on first property access. Each property reads or writes one attribute on the root
 * or on a named section element. Missing or unparseable values read as 0, or false for the
 * minimized flag. Changing the outer width or height clears the other stored layout through
 * Reset(false). Changes stay in memory until Save writes the document back to the same path.
 */
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search {
	internal class WindowSizeInfo {
		public WindowSizeInfo() {
		}

		/// <summary>
		/// The same path is used for loading and for Save.
		/// </summary>
		private string path {
			get { return System.IO.Path.Combine(GlobalMethod.CYTETECAppPath, ConstMembers.WindowSizeInfoPath); }
		}

		private XDocument doc { get; set; }

		/// <summary>
		/// Loads the file once. A failed load gives an empty document, and a document with no root
		/// gets a size root. This getter therefore never returns null. A loaded root with another
		/// name is used as it is.
		/// </summary>
		private XElement rootElement {
			get {
				if (this.doc == null) {
					this.doc = GlobalMethod.GetDocument(this.path);
					if (this.doc == null) {
						this.doc = new XDocument();
					}
				}
				if (this.doc.Root == null) {
					this.doc.Add(new XElement("size"));
				}
				return this.doc.Root;
			}
		}

		/// <summary>
		/// Each section getter creates its element when absent. Merely reading a value adds an
		/// empty element, which a later Save writes out.
		/// </summary>
		private XElement selectedProblemListElement {
			get {
				if (this.rootElement == null) return null;
				var element = this.rootElement.Element("selectedproblemlist");
				if (element == null) {
					element = new XElement("selectedproblemlist");
					this.rootElement.Add(element);
				}
				return element;
			}
		}

		private XElement paperIndexElement {
			get {
				if (this.rootElement == null) return null;
				var element = this.rootElement.Element("paperindex");
				if (element == null) {
					element = new XElement("paperindex");
					this.rootElement.Add(element);
				}
				return element;
			}
		}

		private XElement searchResultListElement {
			get {
				if (this.rootElement == null) return null;
				var element = this.rootElement.Element("searchresultlist");
				if (element == null) {
					element = new XElement("searchresultlist");
					this.rootElement.Add(element);
				}
				return element;
			}
		}

		private XElement previewPaneElement {
			get {
				if (this.rootElement == null) return null;
				var element = this.rootElement.Element("previewpane");
				if (element == null) {
					element = new XElement("previewpane");
					this.rootElement.Add(element);
				}
				return element;
			}
		}

		private XElement previewWindowElement {
			get {
				if (this.rootElement == null) return null;
				var element = this.rootElement.Element("previewwindow");
				if (element == null) {
					element = new XElement("previewwindow");
					this.rootElement.Add(element);
				}
				return element;
			}
		}

		public double Width {
			get {
				var result = 0.0;
				if (this.rootElement != null) {
					// A missing attribute or text that does not parse as a double reads as 0.
					if (!double.TryParse((string)this.rootElement.Attribute("width"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.rootElement == null) return;
				// An equal value returns early, so writing the same width again does not trigger
				// Reset.
				if (this.Width == value) return;
				this.rootElement.SetAttributeValue("width", value);
				// A new outer size discards the stored pane and preview window layout.
				this.Reset(false);
			}
		}

		public double Height {
			get {
				var result = 0.0;
				if (this.rootElement != null) {
					if (!double.TryParse((string)this.rootElement.Attribute("height"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.rootElement == null) return;
				if (this.Height == value) return;
				this.rootElement.SetAttributeValue("height", value);
				this.Reset(false);
			}
		}

		public double SelectedProblemListWidth {
			get {
				var result = 0.0;
				if (this.selectedProblemListElement != null) {
					if (!double.TryParse((string)this.selectedProblemListElement.Attribute("width"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.selectedProblemListElement == null) return;
				this.selectedProblemListElement.SetAttributeValue("width", value);
			}
		}

		public bool SelectedProblemListIsMinimized {
			get {
				var result = false;
				if (this.selectedProblemListElement != null) {
					// Only the exact string true counts; any other value or a missing attribute
					// reads as false.
					if ((string)this.selectedProblemListElement.Attribute("isminimized") == "true") {
						result = true;
					} else {
						result = false;
					}
				}
				return result;
			}
			set {
				if (this.selectedProblemListElement == null) return;
				this.selectedProblemListElement.SetAttributeValue("isminimized", value ? "true" : "false");
			}
		}

		public double PaperIndexWidth {
			get {
				var result = 0.0;
				if (this.paperIndexElement != null) {
					if (!double.TryParse((string)this.paperIndexElement.Attribute("width"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.paperIndexElement == null) return;
				this.paperIndexElement.SetAttributeValue("width", value);
			}
		}

		public double SearchResultListWidth {
			get {
				var result = 0.0;
				if (this.searchResultListElement != null) {
					if (!double.TryParse((string)this.searchResultListElement.Attribute("width"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.searchResultListElement == null) return;
				this.searchResultListElement.SetAttributeValue("width", value);
			}
		}

		public double SearchResultListHeight {
			get {
				var result = 0.0;
				if (this.searchResultListElement != null) {
					if (!double.TryParse((string)this.searchResultListElement.Attribute("height"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.searchResultListElement == null) return;
				this.searchResultListElement.SetAttributeValue("height", value);
			}
		}

		public double PreviewPaneHeight {
			get {
				var result = 0.0;
				if (this.previewPaneElement != null) {
					if (!double.TryParse((string)this.previewPaneElement.Attribute("height"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.previewPaneElement == null) return;
				this.previewPaneElement.SetAttributeValue("height", value);
			}
		}

		public double PreviewWindowWidth {
			get {
				var result = 0.0;
				if (this.previewWindowElement != null) {
					if (!double.TryParse((string)this.previewWindowElement.Attribute("width"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.previewWindowElement == null) return;
				this.previewWindowElement.SetAttributeValue("width", value);
			}
		}

		public double PreviewWindowHeight {
			get {
				var result = 0.0;
				if (this.previewWindowElement != null) {
					if (!double.TryParse((string)this.previewWindowElement.Attribute("height"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.previewWindowElement == null) return;
				this.previewWindowElement.SetAttributeValue("height", value);
			}
		}

		public double PreviewWindowLeft {
			get {
				var result = 0.0;
				if (this.previewWindowElement != null) {
					if (!double.TryParse((string)this.previewWindowElement.Attribute("left"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.previewWindowElement == null) return;
				this.previewWindowElement.SetAttributeValue("left", value);
			}
		}

		public double PreviewWindowTop {
			get {
				var result = 0.0;
				if (this.previewWindowElement != null) {
					if (!double.TryParse((string)this.previewWindowElement.Attribute("top"), out result)) {
						result = 0.0;
					}
				}
				return result;
			}
			set {
				if (this.previewWindowElement == null) return;
				this.previewWindowElement.SetAttributeValue("top", value);
			}
		}

		/// <summary>
		/// RemoveNodes clears child elements but not attributes, so the root's width and height
		/// survive in both modes.
		/// </summary>
		public void Reset(bool isAll) {
			if (isAll) {
				this.rootElement.RemoveNodes();
			} else {
				// A copy of selectedproblemlist is put back, so its isminimized flag survives
				// while its width is zeroed. Example: changing Width from 800 to 1024 clears
				// paperindex, searchresultlist, previewpane and previewwindow. Their getters then
				// return 0 and recreate empty elements.
				var copiedElement = new XElement(this.selectedProblemListElement);
				this.rootElement.RemoveNodes();
				this.rootElement.Add(copiedElement);
				this.SelectedProblemListWidth = 0;
			}
		}

		/// <summary>
		/// Setters change only the in-memory document; nothing reaches disk until Save.
		/// </summary>
		public void Save() {
			GlobalMethod.SaveXDocument(this.doc, this.path);
		}
	}
}
