/*
 * Models a group header in a search-item tree. It reads its initial state from the attributes of
 * an XML element and writes check and selection changes back to that same element. Assigning
 * Element parses noselect, select, name, searchtype, canexpand and hasline, and later IsChecked
 * and IsSelected changes update noselect and select. Checking the header clears the check on each
 * direct child. Descendants flattens the child tree lazily, and the SetConditionToChildren
 * overloads either pass type elements down to the children or walk nested item nodes and check
 * descendants whose changed IDs match.
 */
using DBCommon;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索項目タイプ (GroupHeaderタイプ)
    /// </summary>
    public class ItemType : BaseViewModel
    {
        /// <summary>
        /// Items listed under this header; each gets ParentType pointing back here when the
        /// collection is assigned.
        /// </summary>
        private ObservableCollection<SearchItem> children;
        /// <summary>
        /// Backing XML node; while it is null, IsChecked and IsSelected change only in memory and
        /// write no attributes.
        /// </summary>
        private XElement element;
        private string name;
        private bool? isChecked;
        private bool? isSelected;
        private bool searchType;//true:AND false:OR
        private bool canExpand;
        private bool hasLine;
        /// <summary>
        /// The defaults match what the Element setter assumes for missing attributes: checked,
        /// selection unknown (null), OR search, not expandable and line shown, so a missing
        /// canexpand or hasline attribute leaves these values as they are.
        /// </summary>
        public ItemType()
        {
            isChecked = true;
            isSelected = null;
            children = null;
            element = null;
            searchType = false;
            canExpand = false;
            hasLine = true;
        }

        public ObservableCollection<SearchItem> Children
        {
            get { return children; }
            set
            {
                if (children != value)
                {
                    this.children = value;
                    // Back-links each child in the new collection; items added to the collection
                    // later are not visited here.
                    foreach (SearchItem child in children)
                        child.ParentType = this;
                    OnPropertyChanged("Children");
                }
            }
        }

        public XElement Element
        {
            get { return element; }
            set
            {
                if (element != value)
                {
                    // The field is set before the attribute reads because the IsChecked and
                    // IsSelected setters called below write back to element, so they must target
                    // the new node.
                    this.element = value;

                    //Attributeチェック
                    string noselect = (string)element.Attribute("noselect");
                    // Only the exact strings "true" and "false" map to a value, and any other
                    // text, including the "null" written by the setters, gives null, while a
                    // missing attribute means checked; since IsChecked acts only on a change, a
                    // new instance with no attribute stays true and writes nothing.
                    if (noselect != null)
                        IsChecked = noselect.Equals("true") ? (bool?)true : noselect.Equals("false") ? (bool?)false : null;
                    else
                        IsChecked = true;


                    string select = (string)element.Attribute("select");
                    if (select != null)
                        IsSelected = select.Equals("true") ? (bool?)true : select.Equals("false") ? (bool?)false : null;
                    else
                        IsSelected = null;

                    Name = (string)element.Attribute("name");

                    //Searchtypeの取得
                    string condition = (string)Element.Attribute("searchtype");
                    // The comparison is case-sensitive: only "and" selects AND (true), while
                    // "AND", blank or missing all give OR.
                    if (string.IsNullOrWhiteSpace(condition))
                    {
                        SearchType = false;
                    }
                    else
                    {
                        if (condition == "and")
                            SearchType = true;
                        else
                            SearchType = false;
                    }

                    //CanExpand
                    string can_expand = (string)Element.Attribute("canexpand");
                    // Unlike the earlier flags, any value other than exactly "true" or "false",
                    // including a missing attribute, keeps the current CanExpand; HasLine below
                    // works the same way.
                    if (string.Equals(can_expand, "true"))
                    {
                        CanExpand = true;
                    }
                    else if (string.Equals(can_expand, "false"))
                    {
                        CanExpand = false;
                    }

                    //HasLine
                    string has_line = (string)Element.Attribute("hasline");
                    if (string.Equals(has_line, "true"))
                    {
                        HasLine = true;
                    }
                    else if (string.Equals(has_line, "false"))
                    {
                        HasLine = false;
                    }

                    OnPropertyChanged("Element");
                }
            }
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                // Only a real change writes the attribute and notifies, so assigning the current
                // value again does not touch the children; true writes noselect="true" and clears
                // each direct child, false writes "false", null writes the literal "null".
                if (isChecked != value)
                {
                    isChecked = value;
                    if (element != null)
                    {
                        //Attributeチェック
                        if (isChecked.GetValueOrDefault())
                        {
                            Element.SetAttributeValue("noselect", "true");

                            //子要素のチェックを外す
                            if (children != null)
                            {
                                foreach (var child in children)
                                {
                                    child.IsChecked = false;
                                }
                            }
                        }
                        else
                            Element.SetAttributeValue("noselect", isChecked == false ? "false" : "null");
                    }

                    OnPropertyChanged("IsChecked");
                }
            }
        }
        public bool? IsSelected
        {
            get { return isSelected; }
            set
            {
                // Same as IsChecked but without touching children: true, false and null become
                // select values "true", "false" and "null".
                if (isSelected != value)
                {
                    isSelected = value;
                    if (element != null)
                    {
                        //Attributeチェック
                        if (isSelected.GetValueOrDefault())
                            Element.SetAttributeValue("select", "true");
                        else
                            Element.SetAttributeValue("select", isSelected == false ? "false" : "null");
                    }

                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Sets this header from its children: true when every child's IsChecked is exactly false
        /// or there are no children, otherwise false, never null. Children false, false give true,
        /// which re-runs the child clearing in the IsChecked setter; false, null give false,
        /// because null does not count as unchecked.
        /// </summary>
        public void ChangeIsCheckedValue()
        {
            //子要素がすべて未チェックかどうか
            if (children != null)
            {
                bool? allUnchecked = true;

                foreach (SearchItem child in children)
                {
                    if (child.IsChecked != false)
                    {
                        allUnchecked = false;
                        break;
                    }
                }

                IsChecked = allUnchecked;
            }
        }
        //検索方法 and/or
        public bool SearchType
        {
            get { return searchType; }
            set
            {
                if (searchType != value)
                {
                    searchType = value;
                    OnPropertyChanged("SearchType");
                }
            }
        }

        public bool CanExpand
        {
            get
            {
                return canExpand;
            }
            set
            {
                if (canExpand != value)
                {
                    canExpand = value;
                    OnPropertyChanged("CanExpand");
                }
            }
        }

        public bool HasLine
        {
            get
            {
                return hasLine;
            }
            set
            {
                if (hasLine != value)
                {
                    hasLine = value;
                    OnPropertyChanged("HasLine");
                }
            }
        }

        /// <summary>
        /// Returns null without children, otherwise a lazy Concat chain: direct children first,
        /// then per child its children and their descendants. For children A and B where A has A1
        /// and A1 has A2, the order is A, B, A1, A2.
        /// </summary>
        public System.Collections.Generic.IEnumerable<SearchItem> Descendants()
        {
            System.Collections.Generic.IEnumerable<SearchItem> descendants = null;
            if (this.Children != null)
            {
                descendants = this.Children;
                descendants = this.addDescendants(descendants, this.Children);
            }

            return descendants;
        }

        private System.Collections.Generic.IEnumerable<SearchItem> addDescendants(System.Collections.Generic.IEnumerable<SearchItem> descendants, ObservableCollection<SearchItem> children)
        {
            // A null argument makes the whole result null.
            if (descendants == null || children == null)
            {
                return null;
            }
            foreach (SearchItem item in children)
            {
                if (item.Children != null)
                {
                    descendants = descendants.Concat(item.Children);
                    descendants = this.addDescendants(descendants, item.Children);
                }
            }

            return descendants;
        }

        /// <summary>
        /// typeElementsで指定要素をもつ種別を指定態様に変更する
        /// </summary>
        public void SetConditionToChildren(System.Collections.Generic.IEnumerable<XElement> typeElements, ItemIDChanger changer, string className, string typeID)
        {
            // Passes the type elements unchanged to every direct child; nothing happens when
            // either the list or Children is null.
            if (typeElements != null && this.Children != null)
            {
                foreach (SearchItem child in this.Children)
                {
                    child.SetConditionToChildren(typeElements, changer, className, typeID);
                }
            }
        }

        /// <summary>
        /// 検索条件をitemElementに変更
        /// </summary>
        public void SetConditionToChildren(XElement typeElement, ItemIDChanger changer, string className, string typeID)
        {
            if (typeElement == null) return;

            //内包しているitemを再帰的に展開する
            foreach (XElement itemElement in typeElement.Elements("item"))
            {
                //子要素がある場合
                if (itemElement.HasElements)
                {
                    // An item with nested elements is only a container: its own id is not matched,
                    // and its item children are handled by this recursion.
                    this.SetConditionToChildren(itemElement, changer, className, typeID);
                    continue;
                }

                if (Element == null) continue;

                //自身の子要素を調査する
                var items = Descendants()?.Where(item => item.Element != null
                                && ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, (string)item.Element.Attribute("id")).Where(
                                changeID => string.Equals(changeID, (string)itemElement.Attribute("id"))).Any());

                //該当するelementがあったらその項目をチェック状態にする
                if (items != null)
                {
                    // Descendants is rebuilt for each leaf item. A descendant matches when any ID
                    // returned for its own id equals the leaf's id, e.g. a descendant whose
                    // changed IDs are X and Y is checked by a leaf with id Y. Matches are only set
                    // to checked, never cleared.
                    foreach (SearchItem item in items)
                    {
                        //変更する
                        item.IsChecked = true;
                    }
                }
            }
        }
    }
}
