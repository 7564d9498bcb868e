/*
 * Rewrites the explanation entries of a problem so each carries a files element naming the
 * problem's file, and removes the option "出典3" type entry. getFileName picks the name: non-user
 * problems always get their file name; user problems get it when their path is rooted, or when the
 * first explanation still holds a "出典3" entry with an item, and otherwise get none. Each detail is
 * cloned, its element is copied before any edit, and the new collection replaces Informations on
 * the object passed in, which is also the object returned.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// <see cref="ProblemInfo"/> のインスタンスを生成するためのクラスです。
    /// </summary>
    internal static class InformationProblemCreator
    {
        /// <summary>
        /// <see cref="ProblemInfo"/> オブジェクトのファイルを置き換えます。
        /// </summary>
        /// <param name="problemInfo">解説を含むファイル情報。</param>
        /// <returns>ファイルを置き換えたオブジェクト。</returns>
        public static ProblemInfo CreateInformationProblem(ProblemInfo problemInfo)
        {
            // Null in gives null out.
            if (problemInfo == null) { return null; }

            // No new ProblemInfo is made; the caller's object is changed in place.
            ProblemInfo result = problemInfo;
            // The outer GetFileName cuts a rooted path down to its name, e.g. "C:\data\p.xml"
            // becomes "p.xml"; a null name stays null.
            string fileName = Path.GetFileName(getFileName(problemInfo));

            var informationCollection = new ObservableCollection<ProblemInfoDetail>();

            foreach (var info in problemInfo.Informations)
            {
                ProblemInfoDetail detail = (ProblemInfoDetail)info.Clone();

                // Only with a name is the element replaced by a copy that has the files element
                // and no "出典3" entry.
                if (!String.IsNullOrEmpty(fileName)) { detail.Element = createInformationXmlElement(info.Element, fileName); }
                // For user problems the "出典3" entry is removed even when no name was found, acting
                // on the clone's element.
                if (problemInfo.ProblemFileType == ProblemInfo.FileType.UserProblem) 
                {
                    removeOldSourceElement(detail.Element);
                }
                informationCollection.Add(detail);
            }
            result.Informations = informationCollection;
            return result;
        }

        private static string getFileName(ProblemInfo problemInfo)
        {
            string fileName = null;
            if (problemInfo.ProblemFileType == ProblemInfo.FileType.UserProblem)
            {
                if (Path.IsPathRooted(problemInfo.FileName))
                {
                    fileName = problemInfo.FileName;
                }
                else if (existsSourceElementInInformation(problemInfo))
                {
                    fileName = Path.GetFileName(problemInfo.FileName);
                }
            }
            else 
            {
                fileName = Path.GetFileName(problemInfo.FileName);
            }

            return fileName;
        }
        
        /// <summary>
        /// 解説ファイルの情報を持つインスタンスを作り出す。
        /// </summary>
        /// <param name="element">元になる解説の要素。</param>
        /// <param name="fileName">解説ファイルの名前。</param>
        /// <returns>ファイルの情報を持たせたインスタンス。</returns>
        private static XElement createInformationXmlElement(XElement element, string fileName)
        {
            if (element == null) { return null; }
            // The copy keeps the source element untouched; every edit below applies only to the
            // copy.
            XElement result = new XElement(element);

            if (!String.IsNullOrEmpty(fileName))
            {
                // Appended as the last child, shaped as files holding one file whose name
                // attribute is the file name.
                XElement files = new XElement("files",
                    new XElement("file", new XAttribute("name", fileName)));
                result.Add(files);
            }

            removeOldSourceElement(result);
            return result;
        }

        private static bool existsSourceElementInInformation(ProblemInfo problemInfo)
        {
            if (problemInfo == null) { return false; }
            var infos = problemInfo.Informations;
            if (!infos.Any()) { return false; }
            //解説は問題指定の変更が反映されていないため、先頭の問題情報を使う
            ProblemInfoDetail firstInfo = infos.FirstOrDefault();
            if (firstInfo == null) { return false; }
            XElement sourceElement = getSourceElement(firstInfo.Element);
            if (sourceElement == null) { return false; }
            // A "出典3" type without an item child counts as absent.
            return sourceElement.Element("item") != null;
        }

        private static XElement getSourceElement(XElement detailElement)
        {
            // Takes the first items element whose class is "option", then the first type inside it
            // named "出典3"; null when either is missing.
            XElement items = detailElement.Elements("items")
                .Where(element => string.Equals((string)element.Attribute("class"), "option"))
                .FirstOrDefault();
            if (items == null) { return null; }
            return items.Elements("type")
                .Where(type => string.Equals((string)type.Attribute("name"), "出典3"))
                .FirstOrDefault();
        }

        private static void removeOldSourceElement(XElement detailElement)
        {
            XElement sourceElement = getSourceElement(detailElement);
            if (sourceElement == null) { return; }
            // Only the first match is detached from its parent.
            sourceElement.Remove();
        }
    }
}
