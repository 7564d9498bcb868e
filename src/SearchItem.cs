/*
 * Builds a tree of checkable search items over XML elements and keeps a three-state check in step
 * with each element's select attribute. GetItemCollection wraps elements recursively. The Element
 * setter reads an item's first state and its name, and the Children setter links each child back
 * to this item and works out a group's state from its children. Every check change goes through
 * setIsChecked, which writes the attribute, pushes a definite value down to all descendants and,
 * when asked, recomputes each ancestor from its children and tells ParentType.
 * SetConditionToChildren walks down to the leaves and checks those whose converted IDs match.
 */
using DBCommon;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 検索項目 (ItemTypeの下のitem要素)
    /// </summary>
    public class SearchItem : BaseViewModel
    {
        private ObservableCollection<SearchItem> children;
        private SearchItem parent;
        private XElement element;
        private string name;
        private bool? isChecked;
        private bool isFilter;

        /// <summary>
        /// 未チェック、絞込み表示ありで作成する
        /// </summary>
        public SearchItem()
        {
            isChecked = false;
            isFilter = true;
        }

        /// <summary>
        /// parentの子要素 (childNameがnullの場合はすべての子要素) から検索項目の木を作成する
        /// </summary>
        /// <param name="parent">親要素</param>
        /// <param name="childName">子要素名 (nullの場合はすべて)</param>
        /// <returns>検索項目のコレクション。parentがnullの場合はnull</returns>
        public static ObservableCollection<SearchItem> GetItemCollection(XElement parent, string childName)
        {
            if (parent == null)
            {
                return null;
            }

            // The same childName filter is passed down in each recursive call, so it applies at
            // every level of the tree; with null, every child element becomes an item.
            IEnumerable<XElement> elements = childName == null ? parent.Elements() : parent.Elements(childName);
            // Element is assigned before Children, so a group first takes its state from its own
            // select attribute and then has it replaced by its children's combined state, which is
            // also written back to its select attribute; for example, a group marked "false" whose
            // children are all "true" ends as true.
            return new ObservableCollection<SearchItem>(elements.Select(element => new SearchItem
            {
                Element = element,
                Children = element.HasElements ? GetItemCollection(element, childName) : null
            }));
        }

        /// <summary>
        /// 子項目
        /// </summary>
        public ObservableCollection<SearchItem> Children
        {
            get { return children; }
            set
            {
                if (children != value)
                {
                    children = value;
                    if (children != null)
                    {
                        // The parent link is set on the field, not through a property. The group's
                        // state is then set without climbing to ancestors; a definite value is
                        // pushed back down, but the children already hold it and return at once.
                        foreach (SearchItem child in children)
                            child.parent = this;
                        //グループ項目の状態は子項目から決める (すべてチェック:true、なし:false、一部:null)
                        if (children.Count > 0)
                            setIsChecked(getStateOfChildren(), false);
                    }
                    OnPropertyChanged("Children");
                }
            }
        }

        /// <summary>
        /// 項目のXML要素 (nullの場合はグループ用の項目)
        /// </summary>
        public XElement Element
        {
            get { return element; }
            set
            {
                if (element != value)
                {
                    element = value;
                    if (element != null)
                    {
                        // select属性: "true"/"false"以外の値 ("null") は中間状態
                        string select = (string)element.Attribute("select");
                        // A missing attribute or "false" gives false, "true" gives true, and any
                        // other text, such as the "null" that setIsChecked writes, gives the
                        // in-between state.
                        isChecked = select == null || select == "false" ? (bool?)false : select == "true" ? (bool?)true : null;
                        // Setting Element to null keeps the previous name and check state.
                        Name = (string)element.Attribute("name");
                    }
                    OnPropertyChanged("Element");
                }
            }
        }

        /// <summary>
        /// 項目名 (name属性)
        /// </summary>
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

        /// <summary>
        /// 3状態のチェック。select属性に書き戻し、子項目へ伝え、親項目と種別の状態を更新する
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set { setIsChecked(value, true); }
        }

        /// <summary>
        /// 絞込みで表示される項目であるか
        /// </summary>
        public bool IsFilter
        {
            get { return isFilter; }
            set
            {
                if (isFilter != value)
                {
                    isFilter = value;
                    OnPropertyChanged("IsFilter");
                }
            }
        }

        /// <summary>
        /// 親の種別 (ItemTypeの直下の項目のみ)
        /// </summary>
        public ItemType ParentType { get; set; }

        /// <summary>
        /// typeElementsの要素のIDに該当する子孫の末端項目をチェック状態にする
        /// </summary>
        /// <param name="typeElements">問題のitem要素 (class, typeが該当するもの)</param>
        /// <param name="changer">ID変換</param>
        /// <param name="className">分類名</param>
        /// <param name="typeID">種別ID</param>
        public void SetConditionToChildren(IEnumerable<XElement> typeElements, ItemIDChanger changer, string className, string typeID)
        {
            if (typeElements == null)
            {
                return;
            }

            // A group never tests its own ID: the check goes down to the leaves, and each match
            // found there climbs back up through setIsChecked.
            if (children != null && children.Count > 0)
            {
                foreach (SearchItem child in children)
                    child.SetConditionToChildren(typeElements, changer, className, typeID);
                return;
            }

            if (element == null)
            {
                return;
            }

            IEnumerable<string> changeIDs = ProblemTypeCreatorTool.GetChangeItemIDs(changer, className, typeID, (string)element.Attribute("id"));
            // A null ID list leaves the leaf as it is, and here a leaf is only ever set to
            // checked, never unchecked.
            if (changeIDs != null && typeElements.Any(typeElement => changeIDs.Contains((string)typeElement.Attribute("id"))))
            {
                IsChecked = true;
            }
        }

        /// <summary>
        /// 子項目の状態 (すべてチェック:true、すべて未チェック:false、それ以外:null)
        /// </summary>
        private bool? getStateOfChildren()
        {
            // Children true, true give true; false, false give false; true, false or any null
            // child give null. Both All tests pass on an empty list, which would give true, but
            // the Children setter only calls this when there is at least one child.
            return children.All(child => child.isChecked == true) ? true
                 : children.All(child => child.isChecked == false) ? (bool?)false : null;
        }

        /// <summary>
        /// チェック状態を設定する
        /// </summary>
        /// <param name="value">チェック状態</param>
        /// <param name="updateParent">親項目と種別の状態を更新するか (子への伝搬中はfalse)</param>
        private void setIsChecked(bool? value, bool updateParent)
        {
            // Returning when nothing changes ends the recursion between parents and children and
            // raises no PropertyChanged for a repeated value.
            if (isChecked == value)
            {
                return;
            }

            isChecked = value;
            if (element != null)
            {
                // The in-between state is stored as the text "null", which the Element setter
                // reads back as null.
                element.SetAttributeValue("select", value == null ? "null" : value.Value ? "true" : "false");
            }

            //子項目に同じ状態を設定する
            if (value != null && children != null)
            {
                // Children are called with updateParent false, so none of them recomputes this
                // item again. A null value is not pushed down, so the children keep their mixed
                // states.
                foreach (SearchItem child in children)
                    child.setIsChecked(value, false);
            }

            if (updateParent)
            {
                //親項目はすべての子項目が同じ状態ならその状態、それ以外は中間状態
                if (parent != null)
                {
                    // Each ancestor is recomputed in turn up to the root, because the parent's
                    // call also passes true; ParentType is told at each level that has one.
                    parent.setIsChecked(parent.getStateOfChildren(), true);
                }
                if (ParentType != null)
                {
                    ParentType.ChangeIsCheckedValue();
                }
            }

            // This item's notification comes after its descendants and ancestors have been
            // updated, so its handlers see the tree in its new state.
            OnPropertyChanged("IsChecked");
        }
    }
}
