/*
 * Turns one item ID from a problem line into an <item> element, taking its class and optional type
 * and number settings from one template item node. CreateXML picks the plain or numbered path, and
 * the numbered path builds the plain element first before adding a number read from Column.
 * Template, IdFinder and ItemID must be set before CreateXML, and Column must also be set when the
 * template has a number attribute.
 */
using System;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML
{
    /// <summary>
    /// 問題用のItemのXMLを作成する
    /// </summary>
    class ItemXMLCreator
    {
        /// <summary>
        /// ItemXMLCreatorのコンストラクタ
        /// </summary>
        public ItemXMLCreator()
		{
		}

		/// <summary>
		/// 条件用のXMLのItemを基に、問題用のをXMLに変換する
		/// </summary>
		/// <returns>変換したXML</returns>
		public XElement CreateXML()
		{
			// A null result tells the caller to skip this item.
			if (Template == null || IdFinder == null || ItemID == null)
			{
				return null;
			}
			XElement item = null;
			XAttribute numberAttr = Template.Attribute(XName.Get("number"));
			if ( numberAttr == null )
			{
				item = createNormalElement();
			}
			else
			{
				item = createNumberElement();
			}
			return item;
		}
		/// <summary>
		///　条件用のXML
		/// </summary>
		public XElement Template { get; set; }
        /// <summary>
        /// 問題文のIDから条件用のXMLのノードへと置き換えるコンバータ―
        /// </summary>
        public TypeIdFinder IdFinder { get; set; }
		/// <summary>
		/// 問題文のID
		/// </summary>
		public string ItemID { get; set; }

		/// <summary>
		/// データベース対象の問題文
		/// </summary>
		public MZColumn Column { get; set; }


		private XElement createNormalElement()
		{
			if ( Template == null)
			{
				return null;
			}
			if (string.IsNullOrWhiteSpace(ItemID))
			{
				return null;
			}
			XAttribute classAttr = Template.Attribute(XName.Get("class"));
			if (classAttr == null || string.IsNullOrEmpty(classAttr.Value))
			{
				return null;
			}
			// The template's own type wins unless it is "auto", and otherwise TypeIdFinder looks
			// the ID up under the template's class. For example, class "C", ItemID "12" and found
			// type "T1" give <item class="C" type="T1" id="12"/>.
			string typeID = IdFinder.FindTypeID(ItemID, Template);
			if (string.IsNullOrEmpty(typeID))
			{
				return null;
			}
			XElement item = new XElement(XName.Get("item"),
				new XAttribute(XName.Get("class"), classAttr.Value),
				new XAttribute(XName.Get("type"), typeID),
				new XAttribute(XName.Get("id"), ItemID));
			return item;
		}

		private XElement createNumberElement()
		{
			XElement item = createNormalElement();
			if (item == null)
			{
				return null;
			}
			XAttribute numberAttr = Template.Attribute(XName.Get("number"));
			if ( numberAttr == null )
			{
				return item;
			}
			// The template's number attribute names a column of the problem line, so number="5"
			// copies the sixth tab-separated field. A missing column leaves the element without a
			// number.
			string number = Column[numberAttr.Value];
			if (number == null)
			{
				return item;
			}
			item.Add(new XAttribute(XName.Get("number"), number));
			return item;
		}
	}
}
