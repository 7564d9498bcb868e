/*
 * Fills in the number, sub-number and problem type of an AbstractProblemTypeCreator from the
 * problem file when the condition does not give them. Initialize takes the number item that
 * ProblemTypeCreatorTool finds in the problem's source element. The class, type and id of that
 * item then locate the input box in the condition XML whose name becomes the problem type.
 */
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 問題種類・番号の指定が条件にない場合に、番号を持つ取り扱い単元から問題種類を生成します。
    /// </summary>
    class DefaultProblemTypeCreator : AbstractProblemTypeCreator
    {
        /// <summary>
        /// DefaultProblemTypeCreator のインスタンスを生成します。
        /// </summary>
        /// <param name="problem">問題ファイルの情報</param>
        public DefaultProblemTypeCreator(ProblemInfoDelayed problem)
            : base(problem)
        {
        }

        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        protected override void Initialize()
        {
            // Without a problem, the number, sub-number and problem type all stay unset.
            if (this.Problem == null)
                return;

            // 番号を持つ最初の取り扱い単元を番号とします。
            XElement numberItemElement = ProblemTypeCreatorTool.GetNumberItemElementFromNumberAttribute(this.Problem.SourceElement);
            if (numberItemElement == null)
                return;

            this.SetNumber((string)numberItemElement.Attribute("number"));
            this.SetSubNumber(ProblemTypeCreatorTool.GetSubNumberFromNumberItem(numberItemElement));

            // その取り扱い単元に対応する入力ボックスの名称を問題種類とします。
            XElement inputBoxElement = ProblemTypeCreatorTool.GetInputBoxElement(this.Problem.ConditionXmlData,
                (string)numberItemElement.Attribute("class"), (string)numberItemElement.Attribute("type"), (string)numberItemElement.Attribute("id"));
            // The number and sub-number have already been set by this point, so a problem with no
            // matching input box keeps its number but gets no problem type.
            if (inputBoxElement == null)
                return;

            this.SetProblemType((string)inputBoxElement.Attribute("name"));
        }

    } // End Class

} // End Namespace
