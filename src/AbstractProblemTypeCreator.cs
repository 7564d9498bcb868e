namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// <see cref="IProblemTypeCreator"/> 用の抽象クラスを定義します。
    /// </summary>
    internal abstract class AbstractProblemTypeCreator : IProblemTypeCreator
    {
        private string problemType;

        private string number;

        private string subNumber;

        /// <summary>
        /// 派生クラスで初期化ロジックを実装します。
        /// </summary>
        protected abstract void Initialize();

        /// <summary>
        /// <see cref="AbstractProblemTypeCreator"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="problem">対象の問題データ。</param>
        protected AbstractProblemTypeCreator(ProblemInfoDelayed problem)
        {
            // Initialize is not called here, so it never runs before a derived constructor has
            // finished.
            this.Problem = problem;
        }

        /// <summary>
        /// <see cref="ProblemType"/> の値を取得します。
        /// </summary>
        public string ProblemType
        {
            get
            {
                // The first read of ProblemType, Number or SubNumber runs Initialize. Any value it
                // does not set stays null.
                this.initializeSelf();
                return this.problemType;
            }
        }

        /// <summary>
        /// <see cref="Number"/> の値を取得します。
        /// </summary>
        public string Number
        {
            get
            {
                this.initializeSelf();
                return this.number;
            }
        }

        /// <summary>
        /// <see cref="SubNumber"/> の値を取得します。
        /// </summary>
        public string SubNumber
        {
            get
            {
                this.initializeSelf();
                return this.subNumber;
            }
        }

        /// <summary>
        /// 生成元の問題項目を取得します。
        /// </summary>
        protected ProblemInfoDelayed Problem { get; private set; }

        /// <summary>
        /// 種類値を設定します。
        /// </summary>
        /// <param name="problemType">設定する値。</param>
        protected void SetProblemType(string problemType)
        {
            this.problemType = problemType;
        }

        /// <summary>
        /// 番号値を設定します。
        /// </summary>
        /// <param name="number">設定する値。</param>
        protected void SetNumber(string number)
        {
            this.number = number;
        }

        /// <summary>
        /// 副番号値を設定します。
        /// </summary>
        /// <param name="subNumber">設定する値。</param>
        protected void SetSubNumber(string subNumber)
        {
            this.subNumber = subNumber;
        }

        private bool initialized;

        /// <summary>
        /// Initialize completes at most once per instance. If it throws, the flag stays false and
        /// the next read calls it again.
        /// </summary>
        private void initializeSelf()
        {
            // 状態ロジックは派生クラスに漏らさない様にあえて遅延させています。
            if (!this.initialized)
            {
                // Initialize must not read these three properties, since the flag is still false
                // and it would be called again.
                this.Initialize();
                this.initialized = true;
            }
        }
    }
}
