/*
 * Builds problem-listing XML by walking the raw problem tree. At each items element, it
 * substitutes a copy of the search-condition tree, pruned to the branches whose item IDs occur in
 * that items element. Public entry points first look up the ItemIDChanger for the condition's id,
 * then call createPromblemXML. That method recurses through problem, smallproblems and
 * smallproblem and copies any other element unchanged. Afterwards remarks are moved into the
 * information block, and an optional bool array marks matching small problems with matched="true".
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// 問題文用のXMLを生成するクラスです。
    /// </summary>
    internal static class ProblemXMLFactory
    {
        #region PUBLIC

        /// <summary>
        /// 変換ロジックに従い、問題文用のXMLを生成します。
        /// </summary>
        /// <param name="condition">元となるXMLデータ。</param>
        /// <param name="problem">生のXMLデータ。</param>
        /// <param name="createType">
        /// 親要素に <c>informations</c> を付加するかどうか。
        /// nullableはデフォルト値 <c>true</c> です。
        /// <para><c>true</c> : 
        /// <c>informations</c> を付加し、ラップする</para>
        /// <para><c>false</c> : 
        /// <c>informations</c> を付加しない</para>
        /// </param>
        /// <returns>
        /// 生成したXML。生成できなかった場合はnull。
        /// </returns>
        public static XElement CreatePromblemXML(XElement condition, XElement problem, bool? createType = true)
        {
            if (condition == null) { return null; }
            string id = (string)condition.Attribute("id");
            // The changer is chosen by the condition's id attribute, and every items element
            // converted below uses this one changer.
            ItemIDChanger changer = GlobalSearchDataTables.ChangerDictionary[id];

            return createPromblemXML(condition, changer, problem, createType);
        }

        /// <summary>
        /// 小問の条件検索に一致するよう、<paramref name="problem"/> の小問情報を変更します。
        /// <para>
        /// <paramref name="smallProblemMatchInfo"/> が不正な場合、小問の条件検索に一致可否情報をつけず処理を終了します。
        /// </para>
        /// </summary>
        /// <param name="condition">チェック対象の条件。</param>
        /// <param name="problem">生の問題文XML。</param>
        /// <param name="smallProblemMatchInfo">小問条件一致情報。</param>
        /// <returns>
        /// <paramref name="problem"/> を元に小問の条件検索に合わせた一致情報を付加した結果XML。
        /// 生成できなかった場合は、nullを返します。
        /// </returns>
        public static XElement CreatePromblemXML(XElement condition,
            XElement problem, bool[] smallProblemMatchInfo)
        {
            // The wrapper form is always built before marking, and setSmallProblemInfo changes
            // this freshly built tree in place, so the caller's problem is left untouched.
            XElement matchedProblem = 
                CreatePromblemXML(condition, problem, createType: true);

            return setSmallProblemInfo(matchedProblem, smallProblemMatchInfo);
        }

        /// <summary>
        /// 小問を一致させたことを表す属性 <c>matched="true"</c> を、小問に対して設定します。
        /// </summary>
        /// <param name="problem">対象とする問題情報XML。</param>
        /// <param name="smallProblemMatchInfo">小問一致情報。</param>
        /// <returns>
        /// 小問に一致させたの情報を表す属性を設定した結果XML。
        /// <para>一致属性の設定が不正な場合は、<paramref name="problem"/> の値を返します。</para>
        /// <para>
        /// <paramref name="problem"/> が不正な場合は、nullを返します。
        /// </para>
        /// </returns>
        public static XElement AddSmallProblemInfo(
            XElement problem, bool[] smallProblemMatchInfo)
        {
            if (problem == null) { return null; }
            XElement smallproblems = problem.Element("smallproblems");
            if (smallproblems == null || smallProblemMatchInfo == null) { return problem; }
            // Marking is done on a copy so the caller's problem stays unmodified, but when there
            // is nothing to mark the original instance itself is returned.
            return setSmallProblemInfo(new XElement(problem), smallProblemMatchInfo);            
        }

        #endregion

        #region XMLのために全体にかかわるコードはprivateへ

        /// <summary>
        /// 変換ロジックに従い、問題文用のXMLを生成します。
        /// </summary>
        /// <param name="condition">元となるXMLデータ。</param>
        /// <param name="changer">ItemIDChanger。</param>
        /// <param name="problem">生のXMLデータ。</param>
        /// <param name="createType">
        /// 親要素に <c>informations</c> を付加するかどうか。
        /// nullableはデフォルト値 <c>true</c> です。
        /// <para><c>true</c> : 
        /// <c>informations</c> を付加し、ラップする</para>
        /// <para><c>false</c> : 
        /// <c>informations</c> を付加しない</para>
        /// </param>
        /// <returns>
        /// 生成したXML。生成できなかった場合はnull。
        /// </returns>
        public static XElement createPromblemXML(XElement condition,
            ItemIDChanger changer, XElement problem, bool? createType = true)
        {
            if (problem == null) { return null; }

            XElement result;
            // An items element is replaced by condition information, the three container names are
            // rebuilt recursively, and anything else is deep-copied.
            switch (problem.Name.LocalName)
            {
                case "items":
                    result = createProblemInfoXML(
                        condition, changer, problem, createType);
                    break;
                case "problem":
                case "smallproblems":
                case "smallproblem":
                    // The deferred Select is evaluated when the new XElement is built, so each
                    // child is converted exactly once and the caller's createType applies to
                    // nested items.
                    var childs = problem.Elements().Select(childElement => 
                        createPromblemXML(condition, changer, childElement, createType));
                    // The rebuilt element keeps the original attributes but takes only converted
                    // child elements, so text nodes directly under these containers are not
                    // carried over.
                    result = new XElement(problem.Name, problem.Attributes(), childs);
                    // This runs only after children are converted, because informations exists as
                    // a direct child only when an items child produced the wrapper.
                    moveRemarksElement(result);
                    break;
                default:
                    // A copy is returned so that later changes to the result never reach the raw
                    // problem.
                    result = new XElement(problem);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 問題情報に関する変換ロジックを実装したメソッドです。
        /// 深さ優先探索で、変換ルールを適用していきます。
        /// </summary>
        /// <param name="condition">元となるXMLデータ。子不一致となる値のみ、<c>smallproblem</c> 要素を追加した条件XML。</param>
        /// <param name="changer">ItemIDChanger。</param>
        /// <param name="element">生のXMLデータ。</param>
        /// <param name="createType">
        /// 親要素に <c>informations</c> を付加するかどうか。
        /// nullableはデフォルト値 <c>true</c> です。
        /// <para><c>true</c> : 
        /// <c>informations</c> を付加し、ラップする</para>
        /// <para><c>false</c> : 
        /// <c>informations</c> を付加しない</para>
        /// </param>
        /// <param name="className">再帰用パラメータ。childなしの場合はclass入力textを取得し再帰必要。</param>
        /// <param name="itemType">再帰用パラメータ。childなしの場合はtype入力textを取得し再帰必要。</param>
        /// <returns></returns>
        private static XElement createProblemInfoXML(XElement condition, 
            ItemIDChanger changer, XElement element, bool? createType = true,
            string className = null, string itemType = null)
        {
            // A null result added as XElement content is ignored, so a missing condition simply
            // contributes nothing to its parent.
            if (condition == null) { return null; }

            XName name = condition.Name;
            // The select and noselect markers belong to the search form and are kept out of the
            // generated XML.
            var attributes = condition.Attributes().Where(attr =>
                    !attr.Name.LocalName.Equals("noselect") && !attr.Name.LocalName.Equals("select"));

            var childs = condition.Elements();
            if (childs == null)
            {
                return new XElement(name, attributes);
            }

            // The root conditions element becomes information, while items and type nodes record
            // the class and type that item matching below needs.
            switch (name.LocalName)
            {
                case "conditions":
                    // A null createType is treated as true here, but at the wrapping step below
                    // only an explicit true wraps. For example, null yields a bare information
                    // element, while true yields informations/information.
                    if (createType != false) { name = "information"; }
                    break;
                case "items":
                    var classAttr = condition.Attribute("class");
                    className = (classAttr != null) ? classAttr.Value : null;
                    break;
                case "type":
                    var typeAttr = condition.Attribute("id");
                    itemType = (typeAttr != null) ? typeAttr.Value : null;
                    break;
                default:
                    break;
            }

            // A sub-condition survives only if it, or some descendant, is an item matching an item
            // in element. The query is deferred and runs when the XElement below is constructed,
            // with the class and type known at this level passed down.
            var subs = condition.Elements()
                .Where(subCondition => containsProblemItemID(
                    subCondition, changer, element, className, itemType))
                .Select(subCondition => createProblemInfoXML(
                    subCondition, changer, element, createType, className, itemType));

            var result = new XElement(name, attributes, subs);

            // Only the renamed root is wrapped, because information is produced only from a
            // conditions element.
            if (createType == true && name.LocalName.Equals("information"))
            {
                result = new XElement("informations", result);
            }

            return result;
        }

        /// <summary>
        /// <c>item</c> 条件を満たす、もしくは <c>item</c> を含む要素かを判定します。
        /// 親から見て、子不一致となる値のみ、<c>smallproblem</c> 要素を含んでいます。
        /// 問題文XMLに <c>item</c> 条件を満たす、もしくは <c>item</c> 条件を含む親が存在するかどうかを判定しています。
        /// </summary>
        /// <param name="condition">子不一致となる値のみ、<c>smallproblem</c> 要素を追加した条件XML。</param>
        /// <param name="changer">ItemIDChanger。</param>
        /// <param name="element">生のXMLデータ。</param>
        /// <param name="className">再帰用パラメータ。childなしの場合はclass入力textを取得し再帰必要。</param>
        /// <param name="itemType">再帰用パラメータ。childなしの場合はtype入力textを取得し再帰必要。</param>
        /// <returns><c>item</c> 要素が不一致のものだが、条件実装上捨てないものを<c>true</c>にして返します。</returns>
        private static bool containsProblemItemID(
            XElement condition, ItemIDChanger changer, XElement element, string className, string itemType)
        {
            if (condition == null) { return false; }
            // Class and type are picked up from items and type nodes on the way down, because an
            // item matches only within its enclosing class and type.
            switch (condition.Name.LocalName)
            {
                case "items":
                    var classAttr = condition.Attribute("class");
                    className = (classAttr != null) ? classAttr.Value : null;
                    break;
                case "type":
                    var typeAttr = condition.Attribute("id");
                    itemType = (typeAttr != null) ? typeAttr.Value : null;
                    break;
                case "item":
                    if (isMatchProblemItemID(condition,
                        changer, element, className, itemType))
                    {
                        return true;
                    }
                    break;
                // Number-search subtrees are never kept in the generated information.
                case "numberinformation":
                    return false;
                default:
                    break;
            }

            // A non-matching item, like any other node, is kept when a descendant matches; a node
            // without child elements yields false.
            return condition.Elements().Any(subCondition =>
                containsProblemItemID(subCondition, changer, element, className, itemType));
        }

        /// <summary>
        /// Decides whether one item condition corresponds to one problem element, or to any child
        /// of it when the element is an items element.
        /// </summary>
        private static bool isMatchProblemItemID(XElement condition, ItemIDChanger changer, XElement element, string className, string itemType)
        {
            if (condition == null || element == null) { return false; }

            if (element.Name.LocalName.Equals("items"))
            {
                return element.Elements().
                    Any(childElement =>
                        isMatchProblemItemID(condition, changer,
                            childElement, className, itemType));
            }

            // Each missing attribute is read as null rather than raising an error.
            string itemID = (condition.Attribute("id") is XAttribute id) ? id.Value : null;
            var elementClassAttr = element.Attribute("class");
            string basicClassName = (elementClassAttr is XAttribute elementClass) ? elementClass.Value : null;
            var typeAttr = element.Attribute("type");
            string elementItemType = (typeAttr is XAttribute type) ? type.Value : null;
            var idAttr = element.Attribute("id");
            string elementItemID = (idAttr is XAttribute _id) ? _id.Value : null;

            // The element's class, type and id go through the changer, and the condition's id is
            // then compared with each returned ID.
            var changeItemIDs = ProblemTypeCreatorTool.GetChangeItemIDs(changer,
                basicClassName, elementItemType, elementItemID);

            // All three must agree: the enclosing class equals the element's class, the enclosing
            // type equals the element's type, and the item id is one of the changed IDs.
            // string.Equals treats two nulls as equal, so an attribute missing on both sides still
            // counts as equal.
            bool matchInformation = string.Equals(className, basicClassName)
                && string.Equals(itemType, elementItemType)
                && changeItemIDs.Any(changedID =>
                    string.Equals(itemID, changedID));

            return matchInformation;
        }

        /// <summary>
        /// 小問に一致させたことを表す属性 <c>matched="true"</c> を、小問に対して設定します。
        /// </summary>
        /// <param name="problem">対象とする問題情報XML。</param>
        /// <param name="smallProblemMatchInfo">小問一致情報。</param>
        /// <returns>
        /// 小問に一致させたの情報を表す属性を設定した結果XML。
        /// <para>一致属性の設定が不正な場合は、<paramref name="problem"/> の値を返します。</para>
        /// </returns>
        private static XElement setSmallProblemInfo(XElement problem, bool[] smallProblemMatchInfo)
        {
            if (problem == null) { return null; }
            XElement smallproblems = problem.Element("smallproblems");
            if (smallproblems == null || smallProblemMatchInfo == null) { return problem; }

            // Flags are positional: flags [true, false, true] with four children of smallproblems
            // mark the first and third. The fourth child stays unmarked, and extra flags are
            // ignored.
            int i = 0;
            foreach (XElement smallElement in smallproblems.Elements())
            {
                if (i < smallProblemMatchInfo.Length && smallProblemMatchInfo[i])
                {
                    // A false flag leaves any existing matched attribute as it is; only true flags
                    // write.
                    smallElement.SetAttributeValue("matched", "true");
                }
                i++;
            }

            return problem;
        }

        /// <summary>
        /// <c>remarks</c> 要素を <c>problem/informations/information</c> 要素へ移動させます。
        /// </summary>
        /// <param name="element">対象とする <c>problem</c>  要素。</param>
        private static void moveRemarksElement(XElement element)
        {
            if (element == null) { return; }
            XElement remarks = element.Element("remarks");
            if (remarks == null) { return; }
            XElement informations = element.Element("informations");
            if (informations == null) { return; }
            XElement information = informations.Element("information");
            if (information == null) { return; }

            // LINQ to XML adds a copy when the added element already has a parent. The original is
            // therefore still in place at this point, and the next line removes it.
            information.Add(remarks);
            // Setting a null value removes the first remarks child, so only the first remarks
            // element is moved.
            element.SetElementValue("remarks", null);
        }
        #endregion
    }
}
