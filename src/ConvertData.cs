/*
 * Looks up one entry of a conversion table by an old CD-ROM ID and derives related data from that
 * entry. The constructor finds the matching data element and its parent subject. It then runs the
 * setters in a fixed order: the new ID comes first because the target and the temp file path
 * depend on it, followed by the change file, the temp document and the second ID. An empty or
 * whitespace ID returns before any lookup, which leaves every derived property null.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	internal class ConvertData
	{
		private XDocument convertTable;
		
		public string CdRomId { get; private set; }
		public string TargetID { get; private set; }
		public XElement TargetElement { get; private set; }
		public Target Target { get; private set; }
		public XDocument OriginalSearchInfo { get; private set; }
		public XDocument TempDocument { get; private set; }
		public string SecondCdRomId { get; private set; }
		public XElement SubjectElement { get; private set; }
		public ConvertData(XDocument convertTable, string cdRomId)
		{
			this.convertTable = convertTable;
			this.CdRomId = cdRomId;
			
			// 旧CD-ROM IDがわかればTargetが見つけられるのでやってみる
			if (string.IsNullOrWhiteSpace(this.CdRomId))
				return;
			
			if (this.convertTable != null && this.convertTable.Root != null)
			{
				// Subjects are scanned in document order and data elements within each, so when
				// old IDs are duplicated the first match wins.
				this.TargetElement =
					this.convertTable.Root.Elements("subject")
					.SelectMany(subject => subject.Elements("data"),
					                   (subject, data) => new { subject, data })
					.Where(c => (string)(c.data.Attribute("old")) == cdRomId)
					.Select(c => c.data)
					.FirstOrDefault();
				
				if (this.TargetElement != null)
					this.SubjectElement = this.TargetElement.Parent;
			}
			// These setters run even when no entry was found; each one that needs TargetElement
			// returns early.
			this.setTargetID();
			this.setTarget();
			this.setOriginalSearchInfo();
			this.setTemp();
			this.setSecond();
		}
		
		private void setTargetID()
		{
			if (this.TargetElement == null)
				return;
			
			this.TargetID = (string)this.TargetElement.Attribute("new");
		}
		
		private void setTarget()
		{
			if (this.TargetElement == null)
				return;
			
			if (string.IsNullOrWhiteSpace(this.TargetID))
				return;
			
			this.Target = GlobalMethod.GetTargetFromID(this.TargetID);
		}
		
		private void setOriginalSearchInfo()
		{
			if (this.TargetElement == null)
				return;
			
			// The change attribute names a file under the converter's CHG directory; a missing
			// attribute or a missing file leaves OriginalSearchInfo null.
			string changeFile = (string)this.TargetElement.Attribute("change");
			if (!string.IsNullOrWhiteSpace(changeFile))
			{
				string changeFilePath = Path.Combine(GlobalMethod.CYTETECConverterPath, "CHG", changeFile);
				if (File.Exists(changeFilePath))
				{
					this.OriginalSearchInfo = GlobalMethod.GetDocument(changeFilePath);
				}
			}
		}
		
		private void setTemp()
		{
			// This setter does not check TargetElement. With a null TargetID the file name is just
			// ".xml" under TEMP, and a document is loaded only if such a file exists.
			string tempPath = Path.Combine(GlobalMethod.CYTETECConverterPath, "TEMP", (this.TargetID + ".xml"));
			if (File.Exists(tempPath))
			{
				this.TempDocument = GlobalMethod.GetDocument(tempPath);
			}
		}
		
		private void setSecond()
		{
			if (this.TargetElement == null)
				return;
			
			this.SecondCdRomId = (string)this.TargetElement.Attribute("second");
		}
	}
}
