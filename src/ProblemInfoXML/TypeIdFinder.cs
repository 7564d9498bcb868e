/*
 * Holds the root of the condition XML, which the converter loads from search_info.xml, and
 * resolves the type ID of an item ID. A type given directly on the template item is returned as is
 * unless it is "auto". Otherwise the ID is looked up under the matching class in the condition
 * tree.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML
{
    /// <summary>
    /// 種別コードを探す
    /// </summary>
    class TypeIdFinder
    {
        /// <summary>
        /// 条件用のXMLのQuestionXML
        /// </summary>
        public XElement Condition
        {
            get;
            private set;
        }


        /// <summary>
        /// 種別コードを探すインスタンスを生成するコンストラクタ
        /// </summary>
        /// <param name="conditionFilePath">条件用XMLのファイルパス</param>
        public TypeIdFinder(string conditionFilePath)
        {
            var document = XDocument.Load(conditionFilePath);
            // Errors from XDocument.Load reach the caller as exceptions.
            if (document == null)
            {
                return;
            }
            Condition = document.Root;
        }


        /// <summary>
        /// QuestionのFileVersion属性値
        /// </summary>
        public string FileVersion
        {
            get
            {
                if (Condition != null)
                {
                    // The string cast yields null when the attribute is missing.
                    return (string)Condition.Attribute(XName.Get("fileversion"));
                }
                return null;
            }
        }

        /// <summary>
        /// 問題文のIDから種別コードを探す
        /// </summary>
        /// <param name="item">XML要素</param>
        /// <param name="itemID">問題文のID</param>
        /// <returns>発見した種別ID(発見できなかった場合はnull)</returns>
        public string FindTypeID(string itemID, XElement item)
        {
            if (item == null)
            {
                return null;
            }
            XAttribute typeAttr = item.Attribute(XName.Get("type"));
            if (typeAttr != null && !typeAttr.Value.Equals("auto"))
            {
                return typeAttr.Value;
            }
            if (Condition == null)
            {
                return null;
            }
            XAttribute classIDAttr = item.Attribute(XName.Get("class"));
            if (classIDAttr  == null)
            {
                return null;
            }
            // Only direct <items> children of the root are searched, and only those whose class
            // equals the template item's class.
            var itemClasses = from classNode
                          in Condition.Elements(XName.Get("items"))
                          let classNodeAttr = classNode.Attribute(XName.Get("class"))
                          where (classNodeAttr != null && classNodeAttr.Value.Equals(classIDAttr.Value))
                          select classNode;


			var itemIDs = from classNode in itemClasses
						  from itemNode in classNode.Descendants(XName.Get("item"))
						  let itemIDAttr = itemNode.Attribute(XName.Get("id"))
						  where itemIDAttr != null && itemIDAttr.Value.Equals(itemID)
						  select itemNode;

			// Ancestors runs from the nearest parent outward, so the innermost <type> with an id
			// wins. For example, <items class="C"><type id="T1"><item id="12"/></type></items>
			// with class "C" and ID "12" gives "T1", and no match gives null.
			var findItemType = from itemNode in itemIDs
							   from typeNode in itemNode.Ancestors(XName.Get("type"))
							   let typeIDAttr = typeNode.Attribute(XName.Get("id"))
							   where typeIDAttr != null 
							   select typeIDAttr.Value;

			return findItemType.FirstOrDefault();
        }
    }
}
