/*
 * Builds the XML search-information string that InformationXmlStringReader parses, entirely in the
 * constructor, and exposes it through InformationXmlString. The root holds a searchcondition
 * element with a pruned copy of the original condition and a probleminformations element with each
 * information's stored element. createTrimElement walks the condition tree recursively and keeps
 * only the branches that carry a selection, a filled input value or free words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{

    /// <summary>
    /// 検索情報を表す XML 文字列を作成します。
    /// </summary>
    internal class InformationXmlStringWriter
    {
        /// <summary>
        /// 検索情報を表す XML 文字列を記憶します。
        /// </summary>
        private string informationXmlString;

        /// <summary>
        /// 検索情報を表す XML 文字列を初期化します。
        /// </summary>
        /// <param name="problemInfo">問題情報。</param>
        public InformationXmlStringWriter(ProblemInfo problemInfo)
        {
            // In this case the string stays null and no XML is built.
            if (problemInfo == null || problemInfo.Informations == null)
            {
                return;
            }

            // LINQ to XML ignores null content, so a null trimmed condition leaves searchcondition
            // empty, which the reader turns back into a null condition.
            var xml = new XElement("informationxmldata",
                new XElement("searchcondition",
                    createTrimElement(problemInfo.OriginalConditionXmlData)),
                new XElement("probleminformations",
                    createInformationElementXml(problemInfo)));

            if (problemInfo.SearchMethod != null)
            {
                xml.Add(new XAttribute("searchmethod", problemInfo.SearchMethod));
            }
            // Subject is always written, so a null SubjectArea comes back from the reader as an
            // empty string rather than null.
            xml.Add(new XAttribute("subject", problemInfo.SubjectArea ?? string.Empty));


            this.informationXmlString = xml.ToString();
        }

        /// <summary>
        /// 検索情報を表す XML 文字列を取得します。
        /// </summary>
        public string InformationXmlString
        {
            get { return this.informationXmlString; }
        }

        /// <summary>
        /// 子要素で選択されているものだけを含んだ要素を作成します。
        /// </summary>
        /// <param name="info">もともとの要素。</param>
        /// <returns>作成した要素。</returns>
        private XElement createTrimElement(XElement info)
        {
            if (info == null)
            {
                return null;
            }

            XElement ret = null;

            // The element name picks the rule; a null return drops the element from its parent.
            switch (info.Name.ToString())
            {
                case "items":
                case "type":
                case "item":
                    // Keeps the element only if it or any descendant has select exactly equal to
                    // "true". For example, an items element with two type children, one holding a
                    // selected selector, keeps that type and drops the other. The kept copy gets
                    // the same name and attributes with its children trimmed, but any text content
                    // is not copied.
                    var descendants = info.DescendantsAndSelf()
                        .Where(descendant => string.Equals((string)descendant.Attribute("select"), "true"));
                    if (descendants.Any())
                    {
                        ret = new XElement(info.Name, info.Attributes(),
                            info.Elements()
                                .Select(child => new { child, res = createTrimElement(child) })
                                .Where(c => c.res != null)
                                .Select(c => c.res));
                    }
                    break;
                case "selector":
                    // A selector is kept whole only when its own select attribute is "true".
                    if (string.Equals((string)info.Attribute("select"), "true"))
                    {
                        ret = info;
                    }
                    break;
                case "inputbox":
                    // An inputbox is kept whole only when its numbervalue child has non-whitespace
                    // text.
                    var value = info.Element("numbervalue");
                    if (value != null && !string.IsNullOrWhiteSpace(value.Value))
                    {
                        ret = info;
                    }
                    break;
                case "freewords":
                    ret = info;
                    break;
                // Any other name always yields an element, even when every child is dropped, so
                // wrapper elements survive empty.
                default:
                    ret = new XElement(info.Name, info.Attributes(),
                            info.Elements()
                                .Select(child => new { child, res = createTrimElement(child) })
                                .Where(c => c.res != null)
                                .Select(c => c.res));
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 問題情報の XML 要素の一覧を作成します。
        /// </summary>
        /// <param name="problemInfo">問題情報。</param>
        /// <returns>問題情報の XML 要素の一覧。</returns>
        private IEnumerable<XElement> createInformationElementXml(ProblemInfo problemInfo)
        {
            if (problemInfo == null || problemInfo.Informations == null)
            {
                return null;
            }

            // Evaluated lazily when the probleminformations element enumerates it; LINQ to XML
            // copies an element that already has a parent instead of moving it.
            return problemInfo.Informations.Select(information => information.Element);
        }
    }
}
