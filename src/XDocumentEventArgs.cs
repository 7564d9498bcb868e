/*
 * Event data that carries an XDocument, which can be set through the constructor or later through
 * the Document property.
 */
using System;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public class XDocumentEventArgs : EventArgs
	{
		#region 初期化

		public XDocumentEventArgs()
		{ }

		public XDocumentEventArgs(XDocument document)
		  : this()
		{
			this.Document = document;
		}

		#endregion

		#region プロパティ

		public XDocument Document { get; set; }

		#endregion
	}
}
