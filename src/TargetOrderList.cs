using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 表示順ファイル（search.xml の database@orderpath、Data フォルダからの相対パス）から読み込んだ
    /// <see cref="TargetOrder"/> のリストです。
    /// 表示順ファイルは order 要素を表示順に並べたXMLです（ルート要素名は問いません）。
    /// <code>
    /// &lt;orders&gt;
    ///   &lt;order id="B1" key="1"/&gt;   &lt;!-- id: 書籍のID、key: 書籍に設定するキー --&gt;
    ///   &lt;order id="B2" key="2"/&gt;
    /// &lt;/orders&gt;
    /// </code>
    /// ファイルが無い、または読めない場合は空のリストになります。
    /// </summary>
    class TargetOrderList : List<TargetOrder>
    {
        /// <summary>
        /// TargetOrderList クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="orderPath">表示順ファイルのパス</param>
        public TargetOrderList(string orderPath)
        {
            XDocument document = GlobalMethod.GetDocument(Path.Combine(GlobalMethod.CYTETECDataPath, orderPath));
            if (document == null)
            {
                return;
            }

            this.AddRange(document.Root.Elements("order").Select(order => new TargetOrder
            {
                ID = (string)order.Attribute("id"),
                Key = (string)order.Attribute("key")
            }));
        }

    } // End Class

} // End Namespace
