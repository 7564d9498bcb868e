/*
 * Loads a revision list from the application's data folder and picks the first revision whose
 * problem collection is present and usable. It exposes the loaded root, that revision's name and
 * its folder. Everything happens in the constructor. Missing arguments or a missing or unreadable
 * file leave all three properties null. When the file loads but no revision qualifies,
 * SearchRevisionXml is set while Name and Directory stay null.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 探そうXmlを作成します
    /// </summary>
    internal class SearchRevisionXmlCreator
    {
        /// <summary>
        /// 探そう用Xml
        /// </summary>
        private XElement searchRevisionXml;
        /// <summary>
        /// 改訂名
        /// </summary>
        private string name;
        /// <summary>
        /// 改訂フォルダ名
        /// </summary>
        private string directory;

        /// <summary>
        /// 問題集ディレクトリ名
        /// </summary>
        private string targetDirectoryName;

        /// <summary>
        /// instance
        /// </summary>
        /// <param name="targetDirectoryName">問題集ディレクトリ名</param>
        /// <param name="revisionPath">探そう用xmlのパス</param>
        public SearchRevisionXmlCreator(string targetDirectoryName, string revisionPath)
        {
            if ( string.IsNullOrEmpty(targetDirectoryName) ||
                 string.IsNullOrEmpty(revisionPath) )
            {
                return;
            }

            this.targetDirectoryName = targetDirectoryName;
            var filePath = Path.Combine(GlobalMethod.CYTETECDataPath, revisionPath);

            if ( !File.Exists(filePath) )
            {
                return;
            }

            var document = GlobalMethod.GetDocument(filePath);
            if ( document == null || document.Root == null )
            {
                return;
            }

            this.searchRevisionXml = document.Root;

            //探そうから改訂情報を取得
            var revision = this.getAvailableRevision();

            if ( revision == null )
            {
                return;
            }

            this.name = (string)revision.Attribute("name");

            this.directory = (string)revision.Attribute("directory");
            // A missing or empty directory attribute falls back to the collection folder name
            // given to the constructor.
            if ( string.IsNullOrEmpty(this.directory) )
            {
                this.directory = targetDirectoryName;
            }
        }

        /// <summary>
        /// 探そう用Xml
        /// </summary>
        public XElement SearchRevisionXml
        {
            get { return this.searchRevisionXml; }
        }

        /// <summary>
        /// 名前
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// ディレクトリ名
        /// </summary>
        public string Directory
        {
            get { return this.directory; }
        }

        /// <summary>
        /// 利用可能な最初の改訂を取得します
        /// </summary>
        /// <returns>利用可能な最初の改訂情報</returns>
        private XElement getAvailableRevision()
        {
            if ( this.searchRevisionXml == null )
            {
                return null;
            }

            var availableRevisions = from revision in this.searchRevisionXml.Elements("revision")
                                     where this.isAvailableRevision(revision)
                                     select revision;

            // Revisions are tried in document order, and the first usable one wins. For example, a
            // first revision pointing to a folder without search_info.xml is skipped. A second
            // revision with no directory attribute is then checked in the data folder's subfolder
            // named after the collection.
            return availableRevisions.FirstOrDefault();
        }

        /// <summary>
        /// 利用可能な改訂か判定を行います
        /// </summary>
        /// <param name="revision">改訂情報</param>
        /// <returns>利用可能時用は<c>true</c></returns>
        private bool isAvailableRevision(XElement revision)
        {
            if ( revision == null )
            {
                return false;
            }

            var dbDirectory = (string)revision.Attribute("directory");
            // Only a missing attribute falls back to the collection folder. An empty one leaves
            // dbDirectory as the data folder itself after the Combine below.
            if ( dbDirectory == null )
            {
                dbDirectory = this.targetDirectoryName;
            }
            dbDirectory = Path.Combine(GlobalMethod.CYTETECDataPath, dbDirectory);

            //探そうの編集対象に問題集が存在しない場合は除去する。
            if ( !File.Exists(Path.Combine(dbDirectory, "search_info.xml")) )
            {
                return false;
            }

            // Even when search_info.xml is present, the revision counts only if the problem list
            // built for that folder reports itself available.
            var problemListXmlCreator = new ProblemListXmlCreator(dbDirectory, true);

            return problemListXmlCreator.IsAvailable;
        }
    }
}
