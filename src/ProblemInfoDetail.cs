using System;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 問題の1つのデータベースへの登録情報（information要素）を保持するクラス
    /// </summary>
    public class ProblemInfoDetail : ICloneable
    {
        /// <summary>
        /// 登録先の種別 (book / database / category)
        /// </summary>
        public string SearchType { get; set; }

        /// <summary>
        /// 登録先のID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 登録情報のXML (information要素)
        /// </summary>
        public XElement Element { get; set; }

        /// <summary>
        /// 作成者名
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 原作者名
        /// </summary>
        public string OriginalAuthor { get; set; }

        /// <summary>
        /// クローンの作成 (Elementは複製し、元の登録情報と共有しない)
        /// </summary>
        /// <returns>作成したクローン</returns>
        public object Clone()
        {
            ProblemInfoDetail detail = (ProblemInfoDetail)this.MemberwiseClone();
            if (this.Element != null)
            {
                detail.Element = new XElement(this.Element);
            }
            return detail;
        }

        /// <summary>
        /// 登録先の種別とIDが同じであれば同じ登録情報とみなす
        /// </summary>
        public override bool Equals(object obj)
        {
            ProblemInfoDetail detail = obj as ProblemInfoDetail;
            return detail != null && string.Equals(this.SearchType, detail.SearchType) && string.Equals(this.ID, detail.ID);
        }

        /// <summary>
        /// 登録先の種別とIDからハッシュ値を求める
        /// </summary>
        public override int GetHashCode()
        {
            return (this.SearchType + "/" + this.ID).GetHashCode();
        }
    }
}
