/*
 * View model for one class of search-condition items: content, component, option, source or
 * target. CreateItemTypeCollection finds that class's items element and sets Name, the child
 * ItemTypes, SearchType and NoWrap from it. Content types without hasitemgroup get an extra
 * grouping level. Assigning Types subscribes to each type so the collection's IsChecked is
 * recalculated when a type changes. The SetConditionToType overloads pass a saved condition's
 * items down to the matching types.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using DBCommon;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// OnPropertyChanged comes from BaseViewModel. Each setter raises it only when the value
    /// actually changes.
    /// </summary>
    public class ItemTypeCollection : BaseViewModel
    {
        /// <summary>
        /// The member names equal the class values that getClassInformation returns for the XML
        /// lookup.
        /// </summary>
        public enum ItemsClassName
        {            
            content,
            component,
            option,
            source,
            target
        }

        /// <summary>
        /// This stays null until Types is first assigned. After that, setIsChecked sets it only to
        /// true or false.
        /// </summary>
        private bool? isChecked;

        private ObservableCollection<ItemType> types;
        private bool searchType;
        private string name;
        private bool noWrap;

        /// <summary>
        /// The result is never null. Missing conditions or a missing items element give an empty
        /// collection whose Types stays null, which the SetConditionToType methods check for.
        /// </summary>
        public static ItemTypeCollection CreateItemTypeCollection(XElement conditionsElement, ItemsClassName itemsClassName)
        {
            ItemTypeCollection itemTypeCollection = new ItemTypeCollection();

            if (conditionsElement == null)
            {
                return itemTypeCollection;
            }

            XElement itemsElement = GlobalMethod.GetItemsElement(conditionsElement, getClassInformation(itemsClassName, false));
            if (itemsElement == null)
            {
                return itemTypeCollection;
            }

            itemTypeCollection.Name = (string)itemsElement.Attribute("name");
            if (string.IsNullOrWhiteSpace(itemTypeCollection.Name))
            {
                // An items element with no name or a blank name falls back to the display label
                // for the class, for example オプション for option.
                itemTypeCollection.Name = getClassInformation(itemsClassName, true);
            }

            if (itemsClassName == ItemsClassName.content)
            {
                itemTypeCollection.Types = getTypesCollectionForContent(itemsElement);
            }
            else
            {
                itemTypeCollection.Types = getTypeCollection(itemsElement);
            }

            string searchType = (string)itemsElement.Attribute("searchtype");
            // Only the exact value "or" selects OR (false). Blank, "and", "OR" and any other value
            // give AND (true).
            if (string.IsNullOrWhiteSpace(searchType))
            {
                // 未記入の場合は規定値でAND検索
                itemTypeCollection.SearchType = true;
            }
            else if (searchType == "or")
            {
                itemTypeCollection.SearchType = false;
            }
            else
            {
                itemTypeCollection.SearchType = true;
            }

            string noWrap = (string)itemsElement.Attribute("nowrap");
            // Only the exact values "true" and "false" are honored. Anything else keeps the
            // constructor's false.
            if (string.Equals(noWrap, "true"))
            {
                itemTypeCollection.NoWrap = true;
            }
            else if (string.Equals(noWrap, "false"))
            {
                itemTypeCollection.NoWrap = false;
            }

            return itemTypeCollection;
        }

        /// <summary>
        /// Maps the class to a pair of strings: the display label when isName is true, else the XML
        /// class value. An enum value outside the switch gets an empty string.
        /// </summary>
        private static string getClassInformation(ItemsClassName itemsClassName, bool isName)
        {
            string name = string.Empty;
            string xml = string.Empty;

            switch (itemsClassName)
            {
                case ItemsClassName.content:
                    name = "目次";
                    xml = "content";
                    break;
                case ItemsClassName.component:
                    name = "構成要素";
                    xml = "component";
                    break;
                case ItemsClassName.option:
                    name = "オプション";
                    xml = "option";
                    break;
                case ItemsClassName.source:
                    name = "出典";
                    xml = "source";
                    break;
                case ItemsClassName.target:
                    name = "対象";
                    xml = "target";
                    break;
            }

            if (isName)
            {
                return name;
            }

            return xml;
        }

        private static ObservableCollection<ItemType> getTypeCollection(XElement root)
        {
            if (root == null)
            {
                return null;
            }

            // Each type element becomes an ItemType whose children are read from its item
            // elements.
            return new ObservableCollection<ItemType>(root.Elements("type").Select(type => new ItemType { Element = type, Children = SearchItem.GetItemCollection(type, "item") }));
        }

        /// <summary>
        /// (Ver3.x)目次用検索条件作成
        /// </summary>
        private static ObservableCollection<ItemType> getTypesCollectionForContent(XElement root)
        {
            if (root == null)
            {
                return null;
            }

            ObservableCollection<ItemType> typeCollection = new ObservableCollection<ItemType>();
            foreach (XElement type in root.Elements("type"))
            {
                // With hasitemgroup="true" the type's children are used directly. Otherwise they
                // are wrapped in one added SearchItem with a null Element, so every content type
                // has the same extra level between type and items.
                if ((string)type.Attribute("hasitemgroup") == "true")
                {
                    typeCollection.Add(new ItemType { Element = type, Children = SearchItem.GetItemCollection(type, null) });
                }
                else
                {
                    typeCollection.Add(new ItemType { Element = type, Children = new ObservableCollection<SearchItem> { new SearchItem { Element = null, Children = SearchItem.GetItemCollection(type, null) } } });
                }
            }
            return typeCollection;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ItemTypeCollection()
        {
            // By default the conditions combine with AND and wrapping is allowed.
            this.searchType = true;
            this.noWrap = false;
        }

        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// この検索条件に含まれる分類のリスト
        /// </summary>
        public ObservableCollection<ItemType> Types
        {
            get
            {
                return this.types;
            }

            // The value must not be null, because setIsChecked and the foreach both dereference
            // it.
            set
            {
                if (this.types != value)
                {
                    this.types = value;

                    // チェック状態を設定
                    this.setIsChecked();

                    // イベント設定
                    foreach (ItemType type in this.types)
                    {
                        // Only the types present at assignment are subscribed. Items added to the
                        // ObservableCollection later do not update IsChecked. Handlers on a
                        // replaced collection are not removed.
                        type.PropertyChanged += (s, ev) =>
                            {
                                if (ev.PropertyName == "IsChecked")
                                {
                                    this.setIsChecked();
                                }
                                else if (ev.PropertyName == "IsSelected")
                                {
                                    this.setIsChecked();
                                }
                            };
                    }

                    OnPropertyChanged("Types");
                }
            }
        }

        /// <summary>
        /// 種別の選択状態が変わった時の処理
        /// </summary>
        private void setIsChecked()
        {
            // A type counts when IsSelected is true or null and IsChecked is false or null. For
            // example, a selected but unchecked type sets the collection to true. If every
            // selected type is checked, the collection becomes false.
            var matchTypes = this.types.Where(type => type.IsSelected != false && type.IsChecked != true);
            if (matchTypes != null && matchTypes.Count() > 0)
            {
                this.IsChecked = true;
            }
            else
            {
                this.IsChecked = false;
            }
        }

        /// <summary>
        /// 検索条件同士を「And検索」または「or検索」で検索するかどうか
        /// </summary>
        public bool SearchType
        {
            get
            {
                return this.searchType;
            }

            set
            {
                if (this.searchType != value)
                {
                    this.searchType = value;
                    OnPropertyChanged("SearchType");
                }
            }
        }

        /// <summary>
        /// 条件名
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 折り返し禁止
        /// </summary>
        public bool NoWrap
        {
            get
            {
                return this.noWrap;
            }

            set
            {
                if (this.noWrap != value)
                {
                    this.noWrap = value;
                    OnPropertyChanged("NoWrap");
                }
            }
        }

        public void SetConditionToType(IEnumerable<XElement> items, DatabaseEngine.ItemIDChanger changer, string className)
        {
            if (items == null)
            {
                return;
            }

            if (this.Types != null)
            {
                foreach (ItemType type in this.Types)
                {
                    // The filter is deferred, so it runs whenever the items are enumerated. It
                    // never returns null, so every type is called, even with no items of its own.
                    IEnumerable<XElement> matchItems = items.Where(i =>(string)i.Attribute("type") == (string)type.Element.Attribute("id"));
                    if (matchItems != null)
                    {
                        // The class name is passed through unchanged, along with the type's id,
                        // for the children to use when mapping ids with the changer.
                        type.SetConditionToChildren(matchItems, changer, className, (string)type.Element.Attribute("id"));
                    }
                }
            }
        }

        /// <summary>
        /// This overload takes one item element that groups type children. The class comes from the
        /// item itself, and only types with a matching id are updated. Type ids with no ItemType
        /// are ignored, and types that are not mentioned are left untouched.
        /// </summary>
        public void SetConditionToType(XElement item, DatabaseEngine.ItemIDChanger changer)
        {
            if (item == null)
            {
                return;
            }

            string className = (string)item.Attribute("class");
            if (this.Types != null)
            {
                foreach (XElement type in item.Elements("type"))
                {
                    // When several ItemTypes share an id, only the first receives the condition.
                    ItemType matchType = this.Types.Where(setType => (string)setType.Element.Attribute("id") == (string)type.Attribute("id")).FirstOrDefault();
                    if (matchType != null)
                    {
                        matchType.SetConditionToChildren(type, changer, className, (string)type.Attribute("id"));
                    }
                }
            }
        }
    }
}
