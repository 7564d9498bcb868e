/*
 * Builds the XML information string for a problem, either from supplied new-format data or by
 * converting legacy search-condition and problem-information text. The main CreateNewInformation
 * loads the CD-ROM-ID-to-target table and builds a ConvertData for the given ID. Its private
 * setters then fill fields that the later steps read. The result is an informationxmldata root
 * holding a searchcondition and a probleminformations child. Any exception makes either
 * CreateNewInformation overload return null. CreateOldInformation goes the other way, turning new
 * data back into a tab-prefixed legacy string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	public class ConvertInformationData
	{
		private ConvertData conditionConvertData;
		private ConvertData searchConvertData;
		private XElement informationRootElement;
		private XElement problemInformationElement;
		private XElement searchConditionElement;
		private XDocument convertIDTableDocument;
		private ProblemInfo problem;
		/// <summary>
		/// When set, the search condition's CD-ROM ID is taken from the table entry marked isikki
		/// in the same subject rather than from the legacy file.
		/// </summary>
		private bool isIkki;
		
		/// <summary>
		/// Prefix of a legacy search-condition line whose remainder names the CD-ROM ID to use
		/// instead of the given one.
		/// </summary>
		private const string realCdRomIdKeyName = "USE_CDROM_ID=";
		
		public ConvertInformationData()
		{
			this.informationRootElement = null;
			this.problemInformationElement = null;
			this.searchConditionElement = null;
			this.problem = null;
		}
		
		public string CreateNewInformation(string fileName, string newData, string oldSearchConditionFile, string oldProblemInformation, string cdRomId, string dbName, bool isIkki)
		{
			try
			{
				this.isIkki = isIkki;
				
				string convertIDTablePath = Path.Combine(GlobalMethod.CYTETECConverterPath, "CdRomIdToTargetID.xml");
				this.convertIDTableDocument = GlobalMethod.GetDocument(convertIDTablePath);

				// Built before any branch because getIkkiCdRomId later reads its SubjectElement.
				this.conditionConvertData = new ConvertData(this.convertIDTableDocument, cdRomId);
				
				//informationRootElementを設定
				setNewData(newData);
				
				//newDataがあれば、重複した要素を取り除いてここでリターン
				if (this.informationRootElement != null)
				{
					// Only the first child of each kind is kept; for example, two searchcondition
					// elements become one.
					this.informationRootElement.Elements("searchcondition").Skip(1).Remove();
					this.informationRootElement.Elements("probleminformations").Skip(1).Remove();
					return this.informationRootElement.ToString();
				}
				
				//初期構造づくり
				this.setFileName(fileName);
				
				// On a fresh instance this is null here, so the legacy file is converted; a failed
				// conversion leaves it null and the searchcondition element is added empty.
				if (this.searchConditionElement == null)
				{
					this.setOldSearchConditionFile(oldSearchConditionFile, cdRomId);
				}
				
				if (this.informationRootElement == null)
				{
					this.informationRootElement = new XElement("informationxmldata");
				}
				
				if (this.problem == null)
				{
					//該当認証での問題構成がなかったので変換して作る
					
					this.problem = new ProblemInfo();
					
					if (this.problemInformationElement == null)
					{
						
						// The legacy text holds one record per line; a null oldProblemInformation
						// throws here and the method returns null.
						string[] oldProblemInformationArray = oldProblemInformation.Split('\n');
						
						OldInformationData oid = new OldInformationData();
						
						// The first attempt uses the table's target and change file; the fallback
						// below uses the temp document and dbName.
						if (this.conditionConvertData.Target != null)
						{
							this.problemInformationElement = oid.CreateConditionElement(oldProblemInformationArray, this.conditionConvertData.OriginalSearchInfo, this.conditionConvertData.CdRomId, conditionConvertData.Target);
						}
						
						//新根拠で探せない場合は、変更後IDと変更前ファイル名から変換して作る
						if (this.problemInformationElement == null)
						{
							problemInformationElement = oid.CreateConditionElement(oldProblemInformationArray, this.conditionConvertData.TempDocument, dbName);
						}
					}
					
					// Null content adds nothing to an XElement, so a failed conversion yields an
					// empty child rather than an error.
					this.informationRootElement.Add(
						new XElement("searchcondition", this.searchConditionElement),
						new XElement("probleminformations", this.problemInformationElement));
				}
				else
				{
					//ファイル名から問題構成が見つかった場合はそれを使う
					
					this.informationRootElement.Add(
						new XElement("searchcondition", this.searchConditionElement),
						new XElement("probleminformations", this.createInformationElementXml(this.problem)));
				}
				
				//searchmethodが無ければ"normal"を設定
				if (this.searchConditionElement != null)
				{
					// The root gets searchmethod="normal" only when a search condition was
					// converted, and an existing value is kept.
					if (this.informationRootElement.Attribute("searchmethod") == null)
						this.informationRootElement.SetAttributeValue("searchmethod", "normal");
				}
				
				return this.informationRootElement.ToString();
			}
			catch
			{
				//ここに来たら細かいこと言わず処理は失敗で終わらせてしまう
				return null;
			}
		}
		
		/// <summary>
		/// Converts only the problem information, with no search-info document, and always adds an
		/// empty searchcondition element.
		/// </summary>
		public string CreateNewInformation(string oldProblemInformation, string dbName)
		{
			try
			{
				string[] oldProblemInformationArray = oldProblemInformation.Split('\n');
				
				OldInformationData oid = new OldInformationData();
				
				//変更前ファイル名から変換して作る
				this.problemInformationElement = oid.CreateConditionElement(oldProblemInformationArray,
				                                                           null,
				                                                           dbName);
				
				if (this.informationRootElement == null)
				{
					this.informationRootElement = new XElement("informationxmldata");
				}
				
				this.informationRootElement.Add(new XElement("searchcondition"),
				                               new XElement("probleminformations", this.problemInformationElement));
				
				return this.informationRootElement.ToString();
			}
			catch
			{
				//ここに来たら細かいこと言わず処理は失敗で終わらせてしまう
				return null;
			}
		}
		
		private IEnumerable<XElement> createInformationElementXml(ProblemInfo problemInfo)
		{
			if (problemInfo == null || problemInfo.Informations == null)
				return null;
			
			return from information in problemInfo.Informations
				select information.Element;
		}

		private void setFileName(string fileName)
		{
			if (!string.IsNullOrWhiteSpace(fileName))
			{
				ProblemInfo pbInfo = GlobalSearchDataTables.Problem[fileName];
				
				if (pbInfo != null && pbInfo.IsAvailable)
				{
					this.problem = pbInfo;
				}
				else
				{
					this.problem = null;
				}
			}
		}
		
		private void setNewData(string newData)
		{
			if (!string.IsNullOrWhiteSpace(newData))
			{
				this.informationRootElement = XElement.Parse(newData);
			}
		}
		
		/// <summary>
		/// Reads the legacy file as Shift_JIS lines and converts them with the ConvertData of the
		/// resolved CD-ROM ID. A missing file, a missing target, or any exception leaves
		/// searchConditionElement null.
		/// </summary>
		private void setOldSearchConditionFile(string oldSearchConditionFile, string cdRomId)
		{
			try
			{
				if (File.Exists(oldSearchConditionFile))
				{
					string[] searchConditionFileArray = File.ReadAllLines(oldSearchConditionFile, System.Text.Encoding.GetEncoding("shift_jis"));
					
					string useCdRomId = cdRomId;
					
					if (this.isIkki)
					{
						useCdRomId = getIkkiCdRomId();
					}
					else
					{
						//一括でないならば実際に使用するCD-ROM IDの行を見つける
						string useCdRomIdLine = searchConditionFileArray.Where(t => t.StartsWith(realCdRomIdKeyName)).FirstOrDefault();
						
						//一括でなくても該当行があったらCD-ROM IDを書き換える
						if (useCdRomIdLine != null)
						{
							// For example, the line "USE_CDROM_ID=ABC" yields "ABC"; the key is 13
							// characters long, and only the first such line is used.
							useCdRomId = useCdRomIdLine.Substring(realCdRomIdKeyName.Count());
						}
					}
						
					//searchConvertDataを変えていてもこの関数の中だけしか使わない
					this.searchConvertData = new ConvertData(this.convertIDTableDocument, useCdRomId);
					
					if (this.searchConvertData.Target == null)
						return;
					
					OldInformationData oid = new OldInformationData();
					
					this.searchConditionElement = oid.CreateConditionElement(searchConditionFileArray, this.searchConvertData.OriginalSearchInfo, this.searchConvertData.CdRomId, searchConvertData.Target);
				}
			}
			catch
			{
				;//処理を停止させない
			}
		}
		
		/// <summary>
		/// Returns the old ID of the first data element marked isikki="true" within the subject
		/// matched for the condition's ID, or null when there is none.
		/// </summary>
		private string getIkkiCdRomId()
		{
			if (conditionConvertData != null && conditionConvertData.SubjectElement != null)
			{
				return conditionConvertData.SubjectElement.Elements("data")
					.Where(data => (string)data.Attribute("isikki") == "true")
					.Select(data => (string)data.Attribute("old"))
					.FirstOrDefault();
			}
			return null;
		}
		
		/// <summary>
		/// newData must parse as XML; a parse failure reaches the caller because nothing here
		/// catches it. The output is OldDbName, a tab, then the converted string.
		/// </summary>
		public string CreateOldInformation(string newData, string source)
		{
			string oldInformation = string.Empty;
			
			OldInformationData oid = new OldInformationData();
			
			//これを呼ぶ引数newDataは必ずある前提で値を入れています
			this.informationRootElement = XElement.Parse(newData);
			if (this.informationRootElement != null)
			{
				this.problemInformationElement = this.informationRootElement.Element("probleminformations");
				oldInformation = oid.CreateOldString(this.problemInformationElement, source);
			}
			
			oldInformation = oid.OldDbName + "\t" + oldInformation;
			
			return oldInformation;
		}
	}
}
