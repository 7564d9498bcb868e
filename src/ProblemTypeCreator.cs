/*
 * Combines two creators so the problem type and the number can come from different sources: one
 * for the "problemtype" attribute and one for "problemnumber". The constructor fills whichever
 * creator is missing from the other, and when both are missing it uses a DefaultProblemTypeCreator
 * for both. After construction, both fields therefore hold a creator.
 */
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 問題ファイルの情報から問題種類情報を生成するクラスです。
    /// </summary>
    class ProblemTypeCreator : IProblemTypeCreator
    {
        private IProblemTypeCreator typeCreator;
        private IProblemTypeCreator numberCreator;


        /// <summary>
        /// ProblemTypeCreator のインスタンスを生成します。
        /// </summary>
        /// <param name="problem">問題ファイルの情報</param>
        public ProblemTypeCreator(ProblemInfoDelayed problem)
        {
            // Each call returns null when the problem is null, or when neither the components nor
            // the number information flag the attribute.
            this.typeCreator = ProblemTypeCreatorTool.CreateProblemTypeCreatorWithAttributeName(problem, "problemtype");
            this.numberCreator = ProblemTypeCreatorTool.CreateProblemTypeCreatorWithAttributeName(problem, "problemnumber");

            // Fallback order: with no type creator, the number creator, or else the default
            // creator, serves both roles. With only a type creator, that one also supplies
            // numbers.
            if (typeCreator == null)
            {
                if (numberCreator == null)
                    numberCreator = new DefaultProblemTypeCreator(problem);

                this.typeCreator = numberCreator;
            }
            else if (numberCreator == null)
            {
                this.numberCreator = this.typeCreator;
            }
        }


        /// <summary>
        /// 問題種類欄に出力する名称を取得します。
        /// </summary>
        public string ProblemType
        {
            get
            {
                if (this.typeCreator == null)
                    return null;

                return this.typeCreator.ProblemType;
            }
        }


        /// <summary>
        /// 番号で出力する名称を取得します。
        /// </summary>
        public string Number
        {
            get
            {
                // 番号情報の生成を行うクラスは、どちらも同じになっているはずなので、結果は同じになるはず。
                if (this.numberCreator == null)
                    return null;

                // When no creator exists for "problemnumber", this is the same object as
                // typeCreator.
                return this.numberCreator.Number;
            }
        }


        /// <summary>
        /// 番号で出力する名称を取得します。
        /// </summary>
        public string SubNumber
        {
            get
            {
                // 番号情報の生成を行うクラスは、どちらも同じになっているはずなので、結果は同じになるはず。
                if (this.numberCreator == null)
                    return null;

                return this.numberCreator.SubNumber;
            }
        }


    } // End Class

} // End Namespace
