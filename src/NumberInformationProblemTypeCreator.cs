/*
 * Derives a problem type label and a number from the condition XML's number information section.
 * Initialize finds the input boxes flagged with the given attribute and uses their class and type
 * to find the matching item in the problem source. It records that item's number and sub-number,
 * maps its id through the ItemIDChanger registered for the condition id, and joins the names of
 * every input box whose id matches a mapped id. Any missing piece ends Initialize early and leaves
 * the remaining values unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 番号情報から問題種類を生成します。
    /// </summary>
    class NumberInformationProblemTypeCreator : AbstractProblemTypeCreator
    {
        /// <summary>
        /// Flag attribute that must read "true" on the inputboxes element, for example
        /// "problemtype" or "problemnumber" as passed by ProblemTypeCreator.
        /// </summary>
        private string attributeName;

        /// <summary>
        /// NumberInformationProblemTypeCreator のインスタンスを生成します。
        /// </summary>
        /// <param name="problem">問題ファイルの情報</param>
        /// <param name="attributeName">属性名称</param>
        public NumberInformationProblemTypeCreator(ProblemInfoDelayed problem, string attributeName)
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

            string ID = (string)this.Problem.ConditionXmlData.Attribute("id");
            // The changer is looked up before any of the checks below. When it is null,
            // GetChangeItemIDs falls back to the raw item id.
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[ID];

            // 問題種類に使う取り扱い単元情報を取得します。
            XElement inputboxesElement = ProblemTypeCreatorTool.GetInputBoxesElementFromNumberInformation(
                this.Problem.ConditionXmlData, this.attributeName);
            if (inputboxesElement == null)
                return;

            string className = (string)inputboxesElement.Attribute("class");
            string typeID = (string)inputboxesElement.Attribute("type");

            XElement numberItemElement = ProblemTypeCreatorTool.GetNumberItemElement(
                this.Problem.SourceElement, className, typeID);

            if (numberItemElement == null)
                return;

            // Number and sub-number are set as soon as the item is found, so they remain even when
            // no type name is matched below.
            this.SetNumber((string)numberItemElement.Attribute("number"));
            this.SetSubNumber(ProblemTypeCreatorTool.GetSubNumberFromNumberItem(numberItemElement));

            string itemID = (string)numberItemElement.Attribute("id");
            if (itemID == null)
                return;

            // The changer may map one item id to several ids. An empty result ends here without
            // setting a problem type.
            IEnumerable<string> changeIDs = ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, itemID);
            if (changeIDs == null || !changeIDs.Any())
                return;


            // 問題種類として登録する名称を取得します。
            var typeNameIter = from inputBox in inputboxesElement.Elements("inputbox")
                               where (from id in inputBox.Elements("id")
                                      from changeID in changeIDs
                                      where string.Equals((string)id, changeID)
                                      select changeID).Any()
                               select (string)inputBox.Attribute("name");


            if (!typeNameIter.Any())
                return;

            // Several matches are joined with "・", giving for example "X・Y". An inputbox without a
            // name attribute adds an empty segment.
            this.SetProblemType(string.Join("・", typeNameIter));
        }

    } // End Class

} // End Namespace
