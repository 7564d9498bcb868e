/*
 * Adds or removes a fixed set of book entries in a search XML's books element, grouped by package
 * ID. The constructor parses the embedded package list and loads inst_package.xml from the data
 * directory. Update inserts a package's books when that package is available and no newer printed
 * revision exists in its group, and removes them otherwise; UpdateForCache always inserts. A book
 * whose id is already present is not inserted again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
	// 理科2016年度版の書籍差分を検索XMLに差し込む
	internal class SearchXmlUpdaterForScience2016
	{
		/// <summary>
		/// Each package lists items; an item names, in insertpos, the id of an existing book to
		/// insert before, and holds the book element to insert.
		/// </summary>
		private XElement addPackages; 
		private XElement instPackage;
		
		public SearchXmlUpdaterForScience2016()
		{
			string packageInfomation = @"<packages>
    <package id=""334"">
        <item insertpos=""p_13read"">
            <book name=""改訂版 リードα 物理"" directory=""Physics\Book\16phys_t\p_16read"" id=""p_16read"" key=""2"">
                <note>物理</note>
                <database id=""112""></database>
            </book>
        </item>
        <item insertpos=""p_13read-g"">
            <book name=""改訂版 リードα 物理基礎・物理(合冊)"" directory=""Physics\Book\16phys_t\p_16read-g"" id=""p_16read-g"" key=""2"">
                <note>物理基礎・物理</note>
                <database id=""112""></database>
            </book>
        </item>
    </package>
    <package id=""434"">    
        <item insertpos=""c_12readkiso_12"">
            <book name=""三訂版 リードα 化学基礎"" directory=""Chemistry\Book\16chem_t\readkiso_16"" id=""c_16readkiso_16"" key=""12"">
                <note>化学基礎</note>
                <database id=""212""></database>
            </book>
        </item>
        <item insertpos=""c_13read-g"">
            <book name=""三訂版 リードα 化学基礎＋化学"" directory=""Chemistry\Book\16chem_t\c_16read-g"" id=""c_16read-g"" key=""12"">
                <note>化学基礎・化学</note>
                <database id=""212""></database>
            </book>
        </item>
    </package>
    <package id=""513"">    
        <item insertpos=""b_12leadk"">
            <book name=""三訂版 リードα 生物基礎"" directory=""Biology\Book\16\16leadk"" id=""b_16leadk"" key=""22"">
                <note>生物基礎</note>
                <database id=""312""></database>
            </book>
        </item>
        <item insertpos=""b_15lead-g_2"">
            <book name=""三訂版 リードα 生物基礎＋生物"" directory=""Biology\Book\16\16lead-g"" id=""b_16lead-g"" key=""22"">
                <note>生物基礎・生物</note>
                <database id =""312""></database>
            </book>
        </item>
    </package>
</packages>";
			this.addPackages = XElement.Parse(packageInfomation);
			var instPackageDocument = GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECDataPath, "inst_package.xml"));
			// When the file is missing, instPackage stays null, so isAvailableOnly2016 returns
			// false and Update removes every listed book.
			if (instPackageDocument != null)
				this.instPackage = instPackageDocument.Root;
		}
		
		public void Update(XElement searchXml)
		{
			if (searchXml == null)
				return;
			
			XElement books = searchXml.Element("books");
			if (books == null)
				return;
			
			foreach (XElement package in this.addPackages.Elements("package"))
			{
				string packageID = (string)package.Attribute("id");
				if (isAvailableOnly2016(packageID))
				{
					this.insertBooks(books, package);
				}
				else
				{
					this.removeBooks(books, package);
				}
			}
		}
		
		public void UpdateForCache(XElement searchXml)
		{
			if (searchXml == null)
				return;
			
			XElement books = searchXml.Element("books");
			if (books == null)
				return;
			
			foreach (XElement package in this.addPackages.Elements("package"))
			{
				this.insertBooks(books, package);
			}
		}
		
		private bool isAvailableOnly2016(string packageID)
		{
			if (!GlobalSearchDataTables.InstPackageXml.IsAvailable(packageID))
				return false;
			
			if (this.instPackage == null)
				return false;
			
			// inst_package.xml uses capitalised Id and GroupId attributes, unlike the lowercase id
			// of the embedded list.
			XElement targetPackage = this.instPackage.Elements("package").Where(package =>
			                                                             {
			                                                             	return string.Equals((string)package.Attribute("Id"),
			                                                                                     packageID);
			                                                             }).FirstOrDefault();
			if (targetPackage == null)
				return false;
			
			string groupID = (string)targetPackage.Attribute("GroupId");
			
			var packages = this.instPackage.Elements("package").Where(package =>
			                                                             {
			                                                             	return this.isNewRevision(package, packageID, groupID);
			                                                             });
			// True only when no package in the same group with print or asoldprint set has a
			// higher numeric ID. For example, for 334 with a printed 335 in its group, the books
			// are removed.
			return !packages.Any();
		}
		
		private bool isNewRevision(XElement package, string packageID, string groupID)
		{
			if (package == null)
				return false;
			
			if (!string.Equals((string)package.Attribute("GroupId"), groupID))
				return false;
			
			if (!string.Equals((string)package.Attribute("print"), "true") &&
			    !string.Equals((string)package.Attribute("asoldprint"), "true"))
				return false;
			
			string packageIDStr = (string)package.Attribute("Id");
			
			int packID = 0, id = 0;
			// An unparseable ID counts as 0, so it is never newer than a positive packageID, while
			// any positive ID is newer than an unparseable packageID.
			int.TryParse(packageIDStr, out packID);
			int.TryParse(packageID, out id);
			return packID > id;
		}
		
		private void insertBooks(XElement books, XElement package)
		{
			foreach (XElement item in package.Elements("item"))
			{
				string addBookID = (string)item.Element("book").Attribute("id");
				var addBooks = books.Elements("book").Where(book =>
				                                           {
				                                           	return string.Equals((string)book.Attribute("id"), addBookID);
				                                           });
				// When the insertpos book is absent, the item is skipped and its book is not added
				// at all.
				if (!addBooks.Any())
				{
					string insertPosID = (string)item.Attribute("insertpos");
					
					XElement insertPosBook = books.Elements("book").Where(book =>
					                                                     {
					                                                     	return string.Equals((string)book.Attribute("id"),
					                                                     	                     insertPosID);
					                                                     }).FirstOrDefault();
					if (insertPosBook != null)
					{
						// The book element already has a parent in addPackages, so LINQ to XML
						// inserts a copy and the embedded list stays intact for later calls.
						insertPosBook.AddBeforeSelf(item.Element("book"));
					}
				}
			}
		}
		
		private void removeBooks(XElement books, XElement package)
		{
			// Descendants covers the books under every item of the package.
			foreach (XElement packageBook in package.Descendants("book"))
			{
				string removeBookID = (string)packageBook.Attribute("id");
				var removeBooks = books.Elements("book").Where(book =>
				                                              {
				                                              	return string.Equals((string)book.Attribute("id"), removeBookID);
				                                              });
				if (removeBooks.Any())
				{
					// Remove collects the matches before detaching them, so every book with that
					// id is removed.
					removeBooks.Remove();
				}
			}
		}
	}
}
