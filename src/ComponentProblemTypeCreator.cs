/*
 * Derives a problem-type name for one problem from a component attribute. Initialize finds the
 * type element carrying that attribute in the condition XML and the matching number item in the
 * problem's source element, and sets the number and sub-number from that item. It then maps the
 * item id through the condition's ItemIDChanger and joins the names of the matching items. Each
 * lookup that fails ends Initialize early, so a problem can get a number without a problem type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 構成要素の情報から問題種類を生成します。
    /// </summary>
    class ComponentProblemTypeCreator : AbstractProblemTypeCreator
    {
        private string attributeName;

        /// <summary>
        /// ComponentProblemTypeCreator のインスタンスを生成します。
        /// </summary>
        /// <param name="problem">問題ファイルの情報</param>
        /// <param name="attributeName">属性名称</param>
        public ComponentProblemTypeCreator(ProblemInfoDelayed problem, string attributeName)
            : base(problem)
        {
            this.attributeName = attributeName;
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        protected override void Initialize()
        {
            if (this.Problem == null || this.Problem.ConditionXmlData == null)
                return;

            // 属性が指定された構成要素の種別を取得します。
            XElement typeElement = ProblemTypeCreatorTool.GetNumberProblemTypeElementFromComponent(
                this.Problem.ConditionXmlData, this.attributeName);
            if (typeElement == null)
                return;

            // The class name comes from the type element's parent; together with the type id it
            // selects the number item.
            string className = (string)typeElement.Parent.Attribute("class");
            string typeID = (string)typeElement.Attribute("id");

            XElement numberItemElement = ProblemTypeCreatorTool.GetNumberItemElement(
                this.Problem.SourceElement, className, typeID);

            if (numberItemElement == null)
                return;

            this.SetNumber((string)numberItemElement.Attribute("number"));
            this.SetSubNumber(ProblemTypeCreatorTool.GetSubNumberFromNumberItem(numberItemElement));

            string itemID = (string)numberItemElement.Attribute("id");
            if (itemID == null)
                return;

            // The changer is chosen by the condition XML's id attribute, so each condition set
            // maps item ids through its own exclusion table.
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[(string)this.Problem.ConditionXmlData.Attribute("id")];
            IEnumerable<string> changeIDs = ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, itemID);
            if (changeIDs == null)
                return;

            // 問題種類として登録する名称（種別内の該当項目名）を取得します。
            var typeNameIter = from item in typeElement.Descendants("item")
                               where changeIDs.Contains((string)item.Attribute("id"))
                               select (string)item.Attribute("name");

            // When no item matches the changed ids, the problem type stays unset while the number
            // and sub-number are kept.
            if (!typeNameIter.Any())
                return;

            this.SetProblemType(string.Join("・", typeNameIter));
        }

    } // End Class

} // End Namespace
