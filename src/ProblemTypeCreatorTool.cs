/*
 * Static helpers that read the condition XML and the problem source XML for the problem type
 * creators. CreateProblemTypeCreatorWithAttributeName chooses a creator by checking two places in
 * turn: first a component items/type element flagged with the attribute, then the
 * numberinformation/inputboxes element flagged with it. The other methods locate inputboxes,
 * source items and single inputbox elements, map item ids through an ItemIDChanger, and read the
 * sub-number. The element lookups return null rather than failing when an input or element is
 * absent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;


namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// ProblemTypeCreator の補助クラスです。
    /// </summary>
    static class ProblemTypeCreatorTool
    {
        /// <summary>
        /// 属性名から問題種類作成クラスを生成します。
        /// </summary>
        /// <param name="problem">問題ファイル情報</param>
        /// <param name="attributeName">属性名</param>
        /// <returns>問題ファイル情報から問題種類作成クラス。生成できない場合はnull</returns>
        public static IProblemTypeCreator CreateProblemTypeCreatorWithAttributeName(
            ProblemInfoDelayed problem, string attributeName)
        {
            if (problem == null)
                return null;

            IProblemTypeCreator typeCreator = null;

            // Component flags are checked first, so when both places flag the attribute,
            // ComponentProblemTypeCreator is used.
            if (ProblemTypeCreatorTool.GetNumberProblemTypeElementFromComponent(
                problem.ConditionXmlData, attributeName) != null)
            {
                typeCreator = new ComponentProblemTypeCreator(problem, attributeName);
            }
            else if (ProblemTypeCreatorTool.GetInputBoxesElementFromNumberInformation(
                problem.ConditionXmlData, attributeName) != null)
            {
                typeCreator = new NumberInformationProblemTypeCreator(problem, attributeName);
            }

            return typeCreator;
        }


        /// <summary>
        /// 属性名問題番号出力の有無からコンポーネントを取得します。
        /// </summary>
        /// <param name="conditionXmlData">問題のコンポーネント情報が出力されているXElement</param>
        /// <param name="attributeName">属性名称</param>
        /// <returns>問題番号出力の有無が設定されているコンポーネント。設定されていない場合はnull</returns>
        public static XElement GetNumberProblemTypeElementFromComponent(XElement conditionXmlData, string attributeName)
        {
            if (conditionXmlData == null)
                return null;

            // 問題種類の番号登録ができるコンポーネントを取得します。
            var element =
                (from items in conditionXmlData.Elements("items")
                 from type in items.Elements("type")
                 where string.Equals((string)type.Attribute(attributeName), "true")
                 select type).FirstOrDefault();

            return element;
        }


        /// <summary>
        /// 属性用（たとえば、「追加番号入力」）の「inputboxes要素」を取り扱い単元属性出力情報から取得します。
        /// </summary>
        /// <param name="conditionXmlData">問題のコンポーネント情報が出力されているXElement</param>
        /// <param name="attributeName">属性名前</param>
        /// <returns>属性用の「inputboxes要素」情報、属性に対応する番号を問題ファイルのソースに含まれないと出力がない場合はnul</returns>
        public static XElement GetInputBoxesElementFromNumberInformation(XElement conditionXmlData, string attributeName)
        {
            if (conditionXmlData == null)
                return null;

            // Element returns only the first numberinformation and, below, its first inputboxes
            // child. A later inputboxes flagged with the attribute is not considered.
            XElement numberInformationElement = conditionXmlData.Element("numberinformation");

            if (numberInformationElement == null)
                return null;

            XElement inputboxesElement = numberInformationElement.Element("inputboxes");

            if (inputboxesElement == null ||
                !string.Equals((string)inputboxesElement.Attribute(attributeName), "true"))
            {
                return null;
            }

            return inputboxesElement;
        }


        /// <summary>
        /// 問題ファイルのソース情報から取り扱い単元情報を取得します。
        /// </summary>
        /// <param name="sourceElement">問題ファイルのソースの要素</param>
        /// <param name="className">取り扱い単元の分類の一つ、学年を取り扱う分類はGRS_GRCL</param>
        /// <param name="typeID">取り扱い単元の種類ID</param>
        /// <returns>取り扱い単元の要素、見つからない場合はnull</returns>
        public static XElement GetNumberItemElement(XElement sourceElement, string className, string typeID)
        {
            if (sourceElement == null)
                return null;

            XElement itemsElement = sourceElement.Element("items");

            if (itemsElement == null)
                return null;

            // Returns the first item matching both class and type. Because string.Equals(null,
            // null) is true, a null className matches only items that lack a class attribute.
            XElement numberItemElement = (from item in itemsElement.Elements("item")
                                          where string.Equals((string)item.Attribute("class"), className) &&
                                                string.Equals((string)item.Attribute("type"), typeID)
                                          select item).FirstOrDefault();

            return numberItemElement;
        }


        /// <summary>
        /// 問題ファイルのソース情報から取り扱い単元情報を取得します。
        /// </summary>
        /// <param name="sourceElement">問題ファイルのソースの要素</param>
        /// <returns>取り扱い単元の要素、見つからない場合はnull</returns>
        public static XElement GetNumberItemElementFromNumberAttribute(XElement sourceElement)
        {
            if (sourceElement == null)
                return null;

            XElement itemsElement = sourceElement.Element("items");

            if (itemsElement == null)
                return null;

            // Takes the first item whose number attribute is present and non-empty, whatever its
            // class or type.
            XElement numberItemElement = (from item in itemsElement.Elements("item")
                                          where !string.IsNullOrEmpty((string)item.Attribute("number"))
                                          select item).FirstOrDefault();

            return numberItemElement;
        }


        /// <summary>
        /// 属性用の入力ボックス情報を取得します。
        /// </summary>
        /// <param name="conditionXmlData">問題のコンポーネント情報が出力されているXElement</param>
        /// <param name="className">取り扱い単元の分類名</param>
        /// <param name="typeID">取り扱い単元のタイプID</param>
        /// <param name="itemID">入力ボックスのID</param>
        /// <returns>属性用の入力ボックス情報、属性に対応する番号を問題ファイルのソースに含まれないと出力がない場合はnul</returns>
        public static XElement GetInputBoxElement(XElement conditionXmlData, string className, string typeID, string itemID)
        {
            if (conditionXmlData == null)
                return null;

            XElement numberInformationElement = conditionXmlData.Element("numberinformation");

            if (numberInformationElement == null)
                return null;

            // Unlike GetInputBoxesElementFromNumberInformation, this searches every inputboxes
            // element and matches by class and type instead of by an attribute flag.
            XElement inputboxesElement = numberInformationElement.Elements("inputboxes").Where(inputBoxes =>
                string.Equals((string)inputBoxes.Attribute("class"), className) &&
                string.Equals((string)inputBoxes.Attribute("type"), typeID)).FirstOrDefault();

            if (inputboxesElement == null)
                return null;

            // Element compares only the first id child of each inputbox.
            // NumberInformationProblemTypeCreator, by contrast, matches any id child.
            XElement inputboxElement = inputboxesElement.Elements("inputbox").Where(inputBox =>
                string.Equals((string)inputBox.Element("id"), itemID)).FirstOrDefault();

            return inputboxElement;
        }


        /// <summary>
        /// Maps an item id through the changer. With no changer, it returns the id itself as a
        /// one-element sequence.
        /// </summary>
        public static IEnumerable<string> GetChangeItemIDs(
            ItemIDChanger changer, string className, string typeID, string itemID)
        {
            if (changer == null)
                return new string[] { itemID };

            return changer.ChangeItemID(className, typeID, itemID);
        }


        /// <summary>
        /// 取り扱い単元の要素からサブ番号を取得します。
        /// </summary>
        /// <param name="numberItem">取り扱い単元の要素</param>
        /// <returns>サブ番号</returns>
        public static string GetSubNumberFromNumberItem(XElement numberItem)
        {
            if (numberItem == null)
                return null;

            // Accepts both spellings, trying "subnumber" before "subNumber", since XML attribute
            // names are case-sensitive. The result is null when neither attribute exists.
            string subNumber = (string)numberItem.Attribute("subnumber");

            if (subNumber != null)
                return subNumber;

            subNumber = (string)numberItem.Attribute("subNumber");

            return subNumber;
        }


    } // End Class

} // End Namespace
