/*
 * Builds a DBGroupDictionary from a search XML element by gathering the package ids of each
 * database entry. Create walks the database elements under databases and adds one id collection
 * per database. getPackageIDs collects the ids listed directly on the entry and merges in those
 * from a search_list.xml in the entry's directory. Create returns null when the element or its
 * databases child is missing.
 */
using Dorlania.CYTETEC.Common.Package;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	internal class DBGroupDictionaryCreator
	{
		private XElement searchXmlElement;

		public DBGroupDictionaryCreator(XElement searchXmlElement)
		{
			this.searchXmlElement = searchXmlElement;
		}

		public DBGroupDictionary Create()
		{
			// DB名とDB内のcodeのグループディクショナリを作成
			// ・search_list.xmlのdatabasesタグの下を解析してcodeを読み込む
			// ・各DBの全てのcodeを含むHashSetを作成
			if (this.searchXmlElement == null) return null;
			XElement databasesXmlElement = this.searchXmlElement.Element("databases");
			if (databasesXmlElement == null) return null;

			IEnumerable<XElement> databaseXmlElements = databasesXmlElement.Elements("database");
			if (databaseXmlElements == null) return null;

			var ret = new DBGroupDictionary();
			foreach (var item in databaseXmlElements)
			{
				ret.Add(this.getPackageIDs(item));
			}

			return ret;
		}

		private IEnumerable<string> getPackageIDs(XElement databaseElement)
		{
			if (databaseElement == null) return null;

			IEnumerable<string> packageIDs1 =
				from package in databaseElement.Elements("package")
				let packageID = (string)package.Attribute("id")
				where !string.IsNullOrEmpty(packageID)
				select packageID;

			// With a directory attribute, the file CYTETEC data path, then directory, then
			// search_list.xml, is read, and the package ids under each search element are added.
			// Union drops duplicates, matching the Distinct used on the early returns.
			string fonbaseDirectoryPath = (string)databaseElement.Attribute("directory");
			if (string.IsNullOrEmpty(fonbaseDirectoryPath)) return packageIDs1.Distinct();

			string fontBaseIndexFilePath = Path.Combine(GlobalMethod.CYTETECDataPath, fonbaseDirectoryPath, "search_list.xml");
			XDocument fontBaseXml = GlobalMethod.GetDocument(fontBaseIndexFilePath);
			if (fontBaseXml == null || fontBaseXml.Root == null) return packageIDs1.Distinct();

			IEnumerable<string> packageIDs2 =
				from searchElement in fontBaseXml.Root.Elements("search")
				from package in searchElement.Elements("package")
				let packageID = (string)package.Attribute("id")
				where !string.IsNullOrEmpty(packageID)
				select packageID;

			return packageIDs1.Union(packageIDs2);
		}
	}
}
