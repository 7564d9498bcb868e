/*
 * Wraps one problem's data and computes most descriptive properties only when they are first read,
 * from two XML sources: the condition XML (ConditionXmlData) and the per-problem source element
 * (SourceElement). Each overridden getter fills its base property when that is empty and then
 * returns the stored base value, so later reads skip the work. Informations is built from a
 * problem XML that ProblemXMLFactory produces from both sources; that XML is kept in
 * problemXmlElement and dropped whenever either source is reassigned. Names are found by matching
 * the source's item class, type and id against the condition XML's type and item entries.
 * SetConditionRanking appends sort ranks for the chosen condition items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 指定のフォルダから条件表示時に実データを読み込むための問題情報
    /// </summary>
    internal class ProblemInfoDelayed : ProblemInfo
    {
        public ProblemInfoDelayed()
        {
            // Defaults to true, so the first Informations read also calls
            // AddOtherProblemInformation unless a caller sets this to false before that read.
            MultiProblemInfoMode = true;
        }

        /// <summary>
        /// SearchCondition.xml
        /// </summary>
        public override XElement ConditionXmlData
        {
            get
            {
                return base.ConditionXmlData;
            }
            set
            {
                // 雛形情報を更新や変更したので、取得済みの問題情報を破棄する。
                problemXmlElement = null;
                // The base value is stored before the creator is built, so the creator, which
                // receives this instance, can already see the new condition data.
                base.ConditionXmlData = value;
                // ProblemType, OriginalNumber and SubNumber ask the creator only while their base
                // values are empty, so values that were already read are not replaced by this new
                // creator.
                problemTypeCreator = new ProblemTypeCreator(this);
            }
        }

        /// <summary>
        /// 問題データ内の情報が記述された部分
        /// </summary>
        public XElement SourceElement
        {
            get
            {
                return sourceElement;
            }
            set
            {
                // Assigning the same element again does nothing: the problem XML is not dropped,
                // the items are not touched and no change notification is raised.
                if (sourceElement != value)
                {
                    // 問題データごとの情報を更新したので、取得済みの問題情報を破棄する。
                    problemXmlElement = null;
                    sourceElement = value;

                    // データベースベースフォルダの決定
                    setDatabaseInfo();

                    // Raised only after setDatabaseInfo has run, so listeners see the element with
                    // its default component item already added.
                    OnPropertyChanged("SourceElement");
                }
            }
        }

        private XElement sourceElement;

        /// <summary>
        /// Makes sure the source's first items element holds a component item of type "0", adding
        /// one to the source XML in place when none exists. The new item gets id "1" when the
        /// source has udb="true", otherwise id "0". Example: &lt;items&gt; holding only a target
        /// item gains &lt;item class="component" type="0" id="0"/&gt;. If there is no items
        /// element, nothing is changed.
        /// </summary>
        private void setDatabaseInfo()
        {
            // 特に設定されていなくても、問題条件の指定は共通条件になるので、
            // 共通条件を入れておかないとおかしくなってしまう。

            XElement itemsElement = sourceElement?.Elements("items").FirstOrDefault();
            if (itemsElement == null)
            {
                return;
            }
            // Only the first matching item is looked at; if several match, the others are left as
            // they are.
            XElement targetElement = itemsElement.Elements("item").Where(
                c => (string)c.Attribute("class") == "component" && (string)c.Attribute("type") == "0")
                .FirstOrDefault();
            if (targetElement == null)
            {
                targetElement = new XElement("item", new XAttribute("class", "component"),
                    new XAttribute("type", "0"));

                // SourceElement returns sourceElement, which the setter assigned before calling
                // here, so this reads the new element.
                if (string.Equals((string)SourceElement.Attribute("udb"), "true"))
                {
                    targetElement.SetAttributeValue("id", "1");
                }
                else
                {
                    targetElement.SetAttributeValue("id", "0");
                }

                itemsElement.Add(targetElement);
            }
        }

        public override ObservableCollection<ProblemInfoDetail> Informations
        {
            get
            {
                // Informations is built once on first read. Assigning null through the setter
                // forces a rebuild on the next read. getInformations returns null while the
                // condition or source is missing; then nothing is cached and null is returned.
                if (base.Informations == null && getInformations() != null)
                {
                    // The collection is stored before the loop, so a read that happens while
                    // details are being added already finds a non-null value.
                    base.Informations = new ObservableCollection<ProblemInfoDetail>();

                    // This second call returns the children of the problem XML stored by the check
                    // above and does not build it again.
                    foreach (XElement sourceElem in getInformations())
                    {
                        ProblemInfoDetail informationDetail = new ProblemInfoDetail();
                        informationDetail.SearchType = (string)sourceElem.Attribute("searchtype");
                        informationDetail.ID = (string)sourceElem.Attribute("id");
                        informationDetail.Element = sourceElem;
                        // Author and OriginalAuthor are copied from this instance when the details
                        // are built; changing them later does not change details that already
                        // exist.
                        informationDetail.Author = Author;
                        informationDetail.OriginalAuthor = OriginalAuthor;

                        base.Informations.Add(informationDetail);
                    }

                    if (MultiProblemInfoMode)
                    {
                        // Runs after every detail from the problem XML has been added.
                        AddOtherProblemInformation();
                    }
                }
                return base.Informations;
            }
            set
            {
                base.Informations = value;
            }
        }

        public override string DatabaseName
        {
            get
            {
                // Prefers the name of the target item chosen in the source (getItemName("target"))
                // and falls back to the condition XML's own name attribute. If both are empty, the
                // value is worked out again on every read.
                if (string.IsNullOrEmpty(base.DatabaseName) && ConditionXmlData != null)
                {
                    string targetName = getItemName("target");

                    if (string.IsNullOrEmpty(targetName))
                    {
                        base.DatabaseName = (string)ConditionXmlData.Attribute("name");
                    }
                    else
                    {
                        base.DatabaseName = targetName;
                    }
                }

                return base.DatabaseName;
            }
            set
            {
                base.DatabaseName = value;
            }
        }

        public override string ProblemType
        {
            get
            {
                // Filled from the creator once the condition XML has been assigned. Until then, or
                // while the creator yields an empty value, it is asked again on every read.
                if (string.IsNullOrEmpty(base.ProblemType) && problemTypeCreator != null)
                {
                    base.ProblemType = problemTypeCreator.ProblemType;
                }

                return base.ProblemType;
            }
            set
            {
                base.ProblemType = value;
            }
        }

        public override string OriginalNumber
        {
            get
            {
                // Fills itself the same way as ProblemType, from the creator's Number.
                if (string.IsNullOrEmpty(base.OriginalNumber) && problemTypeCreator != null)
                {
                    base.OriginalNumber = problemTypeCreator.Number;
                }

                return base.OriginalNumber;
            }
            set
            {
                base.OriginalNumber = value;
            }
        }

        public override string SubNumber
        {
            get
            {
                // Fills itself the same way as ProblemType, from the creator's SubNumber.
                if (string.IsNullOrEmpty(base.SubNumber) && problemTypeCreator != null)
                {
                    base.SubNumber = problemTypeCreator.SubNumber;
                }

                return base.SubNumber;
            }
            set
            {
                base.SubNumber = value;
            }
        }

        public override string TitleHeader
        {
            get
            {
                if (string.IsNullOrEmpty(base.TitleHeader))
                {
                    // Looked up in the global problem table by FileName. Only a null result falls
                    // back to a header built from names; an empty string is kept and looked up
                    // again on the next read.
                    string titleHeader = GlobalSearchDataTables.Problem.GetTitleHeader(FileName);
                    base.TitleHeader = titleHeader ?? createTitleHeaderForUDB();
                }

                return base.TitleHeader;
            }
            set
            {
                base.TitleHeader = value;
            }
        }

        public override string TargetName
        {
            get
            {
                // The name of the target item chosen in the source, resolved through the condition
                // XML.
                if (string.IsNullOrEmpty(base.TargetName) && ConditionXmlData != null)
                {
                    base.TargetName = getItemName("target");
                }
                return base.TargetName;
            }
            set
            {
                base.TargetName = value;
            }
        }

        public override string SourceName
        {
            get
            {
                if (string.IsNullOrEmpty(base.SourceName) && ConditionXmlData != null)
                {
                    // If the source class gives no name, the condition's substitute class and type
                    // are used instead.
                    base.SourceName = getItemName("source");

                    if (string.IsNullOrEmpty(base.SourceName))
                    {
                        base.SourceName = getSubstituteSource();
                    }
                }
                return base.SourceName;
            }
            set
            {
                base.SourceName = value;
            }
        }

        public override string OriginalSource
        {
            get
            {
                if (string.IsNullOrEmpty(base.OriginalSource))
                {
                    // Comes from the global problem table by FileName and is looked up again while
                    // it stays empty.
                    base.OriginalSource = GlobalSearchDataTables.Problem.GetOriginalSource(FileName);
                }

                return base.OriginalSource;
            }
            set
            {
                base.OriginalSource = value;
            }
        }

        /// <summary>
        /// 複数の問題文情報付きで遅延読込したものをInformationとして扱うときはtrue
        /// (Informationsに2番目以降の問題文情報を追加する処理などに使っている)
        /// 指定の問題文情報のみの場合はfalse
        /// trueが標準。
        /// </summary>
        public bool MultiProblemInfoMode { get; set; }

        /// <summary>
        /// 指定された条件からのランクを並び順として求める
        /// </summary>
        /// <param name="components">成分ID</param>
        /// <param name="targets">標的</param>
        public override void SetConditionRanking(ObservableCollection<ItemType> components, ObservableCollection<ItemType> targets)
        {
            // Both sources are needed; without them nothing is appended.
            if (SourceElement == null || ConditionXmlData == null)
            {
                return;
            }

            if (components != null)
            {
                // 問題文にある成分を抜き出して、Itemベースにしておくと、
                // 成分をすべて探す必要がなくなる。(57,58を選んで、58しかない場合)

                IEnumerable<XElement> sourceComponents = SourceElement.Elements("items").Elements()
                    .Where(c => (string)c.Attribute("class") == "component");

                // One rank is appended per condition item, components first and then targets, so
                // ForSortConditions follows the order of the arguments. The collection is only
                // appended to, so each call adds more entries.
                foreach (var item in components)
                {
                    int rank = getRank(item, sourceComponents);
                    ForSortConditions.Add(rank);
                }
            }
            if (targets != null)
            {
                // Same as for components, matched against the source's target-class items.
                IEnumerable<XElement> sourceTarget = SourceElement.Elements("items").Elements()
                    .Where(c => (string)c.Attribute("class") == "target");

                foreach (var item in targets)
                {
                    int rank = getRank(item, sourceTarget);
                    ForSortConditions.Add(rank);
                }
            }
        }

        /// <summary>
        /// Problem XML built from both sources. Null means it has not been built yet or could not
        /// be built.
        /// </summary>
        private XElement problemXmlElement;

        /// <summary>
        /// Null until ConditionXmlData is first assigned.
        /// </summary>
        private IProblemTypeCreator problemTypeCreator;

        /// <summary>
        /// 要求される情報を含んだ<informations>を取得する。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<XElement> getInformations()
        {
            // Built on demand. A null result is not stored as final, so the build is tried again
            // on the next call.
            if (problemXmlElement == null)
            {
                problemXmlElement = createProblemElement();
            }

            if (problemXmlElement == null)
            {
                return null;
            }
            else
            {
                // Returns the children of the built XML's informations element.
                return problemXmlElement.Element("informations").Elements();
            }
        }

        /// <summary>
        /// 問題XML要素を生成
        /// </summary>
        /// <returns></returns>
        private XElement createProblemElement()
        {
            if (ConditionXmlData == null || SourceElement == null)
            {
                return null;
            }

            return ProblemXMLFactory.CreatePromblemXML(ConditionXmlData, SourceElement, true);
        }

        /// <summary>
        /// Returns 0 in each of these cases: an input is missing, the condition element has no id,
        /// no source item has a type equal to that id, or checkChildrenId fails. Otherwise it
        /// returns the leaf count that checkChildrenId reports. Example: condition id "3" and
        /// source item type="3" id="57" make checkChildrenId search condition.Children for "57".
        /// </summary>
        private int getRank(ItemType condition, IEnumerable<XElement> conditionItems)
        {
            int rank = 0;
            if (condition == null || condition.Children == null || conditionItems == null)
            {
                return rank;
            }

            // The condition's id is compared with the type attribute of the source items, not with
            // their id.
            string conditionID = (string)condition.Element.Attribute("id");

            if (string.IsNullOrEmpty(conditionID))
            {
                return rank;
            }

            XElement conditionItem = conditionItems.Where(c => (string)c.Attribute("type") == conditionID).FirstOrDefault();

            if (conditionItem == null)
            {
                return rank;
            }

            string conditionItemID = (string)conditionItem.Attribute("id");

            int leafCount = 0;
            if (checkChildrenId(condition.Children, conditionItemID, ref leafCount))
            {
                rank = leafCount;
            }

            return rank;
        }

        /// <summary>
        /// 数値型条件の情報を返す
        /// </summary>
        /// <returns></returns>
        private XElement getNumberItemElement()
        {
            // Returns the first source item with a non-empty number attribute, or null.
            if (SourceElement == null || ConditionXmlData == null)
            {
                return null;
            }

            XElement items = SourceElement.Element("items");
            if (items == null)
            {
                return null;
            }

            return items.Elements("item").Where(item => !string.IsNullOrEmpty((string)item.Attribute("number"))).FirstOrDefault();
        }

        /// <summary>
        /// 数値型条件の選択されたアイテム要素を返す
        /// </summary>
        /// <param name="numberItem"></param>
        /// <returns></returns>
        private XElement getNumberProblemTypeElement(XElement numberItem)
        {
            // Finds the inputboxes entry under numberinformation whose class and type equal those
            // of the number item. Inside it, returns the inputbox whose id child element text
            // equals the item's id attribute.
            if (numberItem == null || ConditionXmlData == null)
            {
                return null;
            }

            XElement numberInformation = ConditionXmlData.Element("numberinformation");
            if (numberInformation == null)
            {
                return null;
            }

            XElement targetInputBoxes = numberInformation.Elements("inputboxes")
                .Where(inputBoxes => string.Equals((string)inputBoxes.Attribute("class"), (string)numberItem.Attribute("class")) &&
                                     string.Equals((string)inputBoxes.Attribute("type"), (string)numberItem.Attribute("type")))
                .FirstOrDefault();

            if (targetInputBoxes == null)
            {
                return null;
            }

            return targetInputBoxes.Elements("inputbox").Where(inputBox => string.Equals((string)inputBox.Element("id"), (string)numberItem.Attribute("id"))).FirstOrDefault();
        }

        /// <summary>
        /// Resolves a display name in steps. First it takes the condition items of the given class.
        /// Then it takes their first type, or the type whose id is typeID. Next it finds the source
        /// item with the same class and that type id, and finally the item under that type whose id
        /// matches. Example: condition &lt;items class="target"&gt;&lt;type id="2"&gt;&lt;item
        /// id="5" name="X"/&gt;&lt;/type&gt;&lt;/items&gt; with source &lt;item class="target"
        /// type="2" id="5"/&gt; gives "X". A failed step returns null.
        /// </summary>
        private string getItemName(string className, string typeID = null)
        {
            if (SourceElement == null || ConditionXmlData == null)
            {
                return null;
            }

            XElement classItems = ConditionXmlData.Elements("items").Where(items => string.Equals((string)items.Attribute("class"), className)).FirstOrDefault();
            if (classItems == null)
            {
                return null;
            }

            XElement typeItem;
            if (typeID == null)
            {
                typeItem = classItems.Element("type");
            }
            else
            {
                typeItem = classItems.Elements("type").Where(type => string.Equals((string)type.Attribute("id"), typeID)).FirstOrDefault();
            }

            if (typeItem == null)
            {
                return null;
            }

            XElement sourceItems = SourceElement.Element("items");
            if (sourceItems == null)
            {
                return null;
            }
            XElement sourceItem = sourceItems.Elements("item")
                .Where(item => string.Equals((string)item.Attribute("class"), className)
                            && string.Equals((string)item.Attribute("type"), (string)typeItem.Attribute("id"))).FirstOrDefault();

            if (sourceItem == null)
            {
                return null;
            }

            // Descendants is used, so matching items nested at any depth under the type are found.
            XElement targetItem = typeItem.Descendants("item").Where(item => string.Equals((string)item.Attribute("id"), (string)sourceItem.Attribute("id"))).FirstOrDefault();
            if (targetItem == null)
            {
                return null;
            }

            return (string)targetItem.Attribute("name");
        }

        /// <summary>
        /// 出典名が取得できない場合に、代替出題区分から名称を取得する。
        /// </summary>
        /// <returns></returns>
        private string getSubstituteSource()
        {
            if (SourceElement == null || ConditionXmlData == null)
            {
                return null;
            }

            // Only the first source-class items element is used. If it has no type child, the
            // result is null even if a later one has a type.
            XElement sourceType = ConditionXmlData.Elements("items")
                .Where(items => string.Equals((string)items.Attribute("class"), "source"))
                .Select(items => items.Element("type"))
                .FirstOrDefault();
            if (sourceType == null)
            {
                return null;
            }

            string substituteClassName = (string)sourceType.Attribute("substituteclass");
            if (string.IsNullOrEmpty(substituteClassName))
            {
                return null;
            }

            string substituteTypeID = (string)sourceType.Attribute("substitutetype");
            if (string.IsNullOrEmpty(substituteTypeID))
            {
                return null;
            }

            // The substitute type is passed explicitly, so getItemName picks that type instead of
            // the first one.
            return getItemName(substituteClassName, substituteTypeID);
        }

        /// <summary>
        /// Builds a name, a space and ProblemType, then trims the result. The name is TargetName
        /// when hidename="true", otherwise DatabaseName. Example: "A" and "B" give "A B"; an empty
        /// name gives "B"; a null ProblemType gives "A". Reading these properties also fills their
        /// own stored values.
        /// </summary>
        private string createTitleHeaderForUDB()
        {
            if (ConditionXmlData == null)
            {
                return null;
            }

            String titleHeader = null;
            if (string.Equals((string)ConditionXmlData.Attribute("hidename"), "true"))
            {
                titleHeader = TargetName;
            }
            else
            {
                titleHeader = DatabaseName;
            }

            if (!string.IsNullOrEmpty(titleHeader))
            {
                titleHeader += " ";
            }

            return (titleHeader + ProblemType).Trim();
        }
    }
}
