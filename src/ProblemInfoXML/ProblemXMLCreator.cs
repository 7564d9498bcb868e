/*
 * Converts one tab-separated problem line into problem XML. Setting Text splits the line into an
 * MZColumn, and every builder reads that by fixed or template-given column numbers. With
 * createType true, CreateXML assembles a <problem> with a title, an items list, file and author
 * attributes and backup entries. With false or null, it hands the condition root and the items
 * list to ProblemXMLFactory. ItemXMLCreator builds each item from one template item node and one
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML
{
    /// <summary>
    /// 問題文用のXMLを作成する
    /// </summary>
    class ProblemXMLCreator
    {
        private string text;
        private MZColumn column;
		/// <summary>
		/// These are fixed zero-based columns of the problem line, and column 10 and every later
		/// column name backup files.
		/// </summary>
		private const int titleColumn = 6;
		private const int fileNameColumn = 7;
		private const int authorColumn = 8;
		private const int originalAuthorColumn = 9;
		private const int backupFileNameColumn = 10;
        private bool? createType;

        /// <summary>
        /// ProblemXMLCreatorのコンストラクタ
        /// </summary>
        public ProblemXMLCreator()
		{
		}

		/// <summary>
		/// 問題を作成する
		/// </summary>
		/// <returns>変換したXML</returns>
		public XElement CreateXML(bool? createType = true) {
			// Template, IdFinder and a non-empty Text must be set first, and setting Text also
			// builds the column data that the helpers index without null checks.
			if (Template == null || IdFinder == null || string.IsNullOrEmpty(Text))
			{
				return null;
			}
            this.createType = createType;

            XElement problem = null;
            if (this.createType == true) {
                problem = new XElement(XName.Get("problem"),
                        createTitleElement(),
                        createItemsElement()
                        );

                // The backup children are added after construction, so they follow <title> and
                // <items>.
                createFilePathAttribute(problem);

                createBackUpFileList(problem);
            }
            else if (this.createType == false) {
                problem = ProblemXMLFactory.CreatePromblemXML(IdFinder.Condition, createItemsElement(), this.createType);
            }
            else if (this.createType == null) {
                problem = ProblemXMLFactory.CreatePromblemXML(IdFinder.Condition, createItemsElement(), this.createType);
            }

			return problem;
		}


		/// <summary>
		/// 条件用のXML
		/// </summary>
		public XElement Template { get; set; }
        /// <summary>
        /// 問題文のIDから条件用のXMLのノードへと置き換えるコンバータ―
        /// </summary>
        public TypeIdFinder IdFinder { get; set; }
		/// <summary>
		/// 問題文
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				// Each assignment creates a fresh MZColumn, so a later Text replaces all column
				// data the builders use.
				column = new MZColumn();
				column.Text = text;
			}
		}

		/// <summary>
		/// 問題ファイルのパスを記入する属性を作る
		/// </summary>
		private void createFilePathAttribute(XElement problem)
		{

			string fileName = column[fileNameColumn];
			if (!string.IsNullOrWhiteSpace(fileName))
			{
				problem.SetAttributeValue("filepath", fileName);
			}

			string author = column[authorColumn];
			if (!string.IsNullOrWhiteSpace(author))
			{
				problem.SetAttributeValue("author", author);
			}

			string origianlAuthor = column[originalAuthorColumn];
			if (!string.IsNullOrWhiteSpace(origianlAuthor))
			{
				problem.SetAttributeValue("originalauthor", origianlAuthor);
			}
		}

		/// <summary>
		/// バックアップされたファイルの要素を作る
		/// </summary>
		/// <param name="problem">作成した問題のXMLの要素</param>
		private void createBackUpFileList(XElement problem)
		{
			// A line with ten or fewer columns adds no backup entries, and blank columns are
			// skipped. For example, columns 10 to 12 holding "a", "" and "b" give two <buckup>
			// elements.
			for (int i = backupFileNameColumn; i < column.Count; i++)
			{
				string fileName = column[i];
				if (!string.IsNullOrWhiteSpace(fileName))
				{
					XElement buckup = new XElement("buckup", new XAttribute("file", fileName));
					problem.Add(buckup);
				}
			}
		}

		/// <summary>
		/// タイトルのXML要素を作る
		/// </summary>
		/// <returns>タイトルの要素</returns>
		private XElement createTitleElement()
		{
			XElement title = new XElement(XName.Get("title"));

			object titleText = column[titleColumn];
			// A line with fewer than seven columns still yields an empty <title/>.
			if (titleText == null)
			{
				return title;
			}
			title.Add(titleText);

			return title;
		}

        private XElement createItemsElement()
        {
            XElement items = new XElement("items");
            // Only direct children of the template's <items> are used, in template order. Each
            // child's column is split on ';', so "12;15" gives up to two <item> elements from the
            // same template node.
            XElement templateItems = Template.Element(XName.Get("items"));
            if ( templateItems == null )
            {
                return items;
            }

            var itemList = new LinkedList<XElement>();
            foreach (XElement item in templateItems.Elements())
            {
                XAttribute columnAttr = item.Attribute(XName.Get("column"));
                // Template nodes without a column attribute add nothing, and neither do columns
                // absent from the line.
                if ( columnAttr != null)
                {
                    string itemValue = column[columnAttr.Value];
                    if ( itemValue != null )
                    {
                        foreach (string itemID in itemValue.Split(new char[] { ';' }))
                        {
                            XElement convertedItem = createItemElement(itemID, item);
                            if (convertedItem != null)
                            {
                                itemList.AddLast(convertedItem);
                            }
                        }
                    }
                }
            }
            items.Add(itemList);
			return items;
		}

		private XElement createItemElement(string itemID, XElement templateItem)
		{
			ItemXMLCreator item = new ItemXMLCreator();
			item.Template = templateItem;
			item.IdFinder = IdFinder;
			item.ItemID = itemID;
			item.Column = column;
			return item.CreateXML();
		}
    }
}
