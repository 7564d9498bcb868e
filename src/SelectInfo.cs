/*
 * Three IConditionSelectInfo implementations that answer, with the strings "true" and "false",
 * whether condition types, items and selectors are selected, and that also return input-box values
 * and freewords. DefaultSelectInfo reports nothing selected. SameConditionSelectInfo reads every
 * answer from one selection element. SameThemeSelectInfo reads content-class items from the
 * selection and other classes from a database filter. Lookups go through SearchConditionXMLTool
 * with an ItemIDChanger found by the selection's id.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 何も無い条件を入れておく。
    /// </summary>
    class DefaultSelectInfo : IConditionSelectInfo
    {
        public DefaultSelectInfo()
        {
        }

        public string IsTypeSelected(string className, string typeID)
        {
            // Returns null, not "false", unlike the other answers of this class.
            return null;
        }

        public string IsItemSelected(string className, string typeID, string itemID)
        {
            return "false";
        }

        public string IsSelecterSelected(string className, string typeID, string itemID)
        {
            return "false";
        }

        public string GetInputBoxValue(string className, string typeID, string itemID)
        {
            return string.Empty;
        }

        public XElement GetFreewords()
        {
            // A new empty element is returned on each call.
            return new XElement("freewords");
        }
    }

    /// <summary>
    /// 選択項目情報
    /// </summary>
    class SameConditionSelectInfo : IConditionSelectInfo
    {
        public SameConditionSelectInfo(XElement selectElement)
        {
            this.selectElement = selectElement;

            string id = selectElement == null ? null : (string)selectElement.Attribute("id");
            // A missing id gives no changer, so item IDs are compared as they are.
            changer = id == null ? null : GlobalSearchDataTables.ChangerDictionary[id];
        }

        public string IsTypeSelected(string className, string typeID)
        {
            // The type only has to exist to count as selected.
            XElement item = SearchConditionXMLTool.GetTypeElement(selectElement, className, typeID);
            if (item == null)
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }

        public string IsItemSelected(string className, string typeID, string itemID)
        {
            XElement item = SearchConditionXMLTool.GetItemElement(selectElement, changer, className, typeID, itemID);
            // The item must exist and also carry select="true".
            if (item == null || !string.Equals((string)item.Attribute("select"), "true"))
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }

        public string IsSelecterSelected(string className, string typeID, string itemID)
        {
            XElement item = SearchConditionXMLTool.GetSelectorElement(selectElement, changer, className, typeID, itemID);
            if (item == null)
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }

        public string GetInputBoxValue(string className, string typeID, string itemID)
        {
            XElement item = SearchConditionXMLTool.GetInputBoxElement(selectElement, changer, className, typeID, itemID);
            if (item == null)
            {
                return string.Empty;
            }

            // If the box exists but has no numbervalue child, the result is null rather than
            // empty.
            return (string)item.Element("numbervalue");
        }

        public XElement GetFreewords()
        {
            if (selectElement == null)
            {
                return new XElement("freewords");
            }

            XElement freewordsElement = selectElement.Element("freewords");
            if (freewordsElement == null)
            {
                return new XElement("freewords");
            }
            else
            {
                // Returns a deep copy, so callers can change it without changing the selection
                // element.
                return new XElement(freewordsElement);
            }
        }

        private XElement selectElement;
        private ItemIDChanger changer;
    }

    /// <summary>
    /// 同一テーマの選択項目情報
    /// </summary>
    class SameThemeSelectInfo : IConditionSelectInfo
    {
        public SameThemeSelectInfo(XElement selectElement, XElement databaseFilterElement)
        {
            this.selectElement = selectElement;
            if (databaseFilterElement != null)
            {
                // The filter is wrapped in a new conditions element, and item lookups below search
                // this wrapper.
                this.databaseFilterElement = new XElement("conditions", databaseFilterElement);
            }

            string id = selectElement == null ? null : (string)selectElement.Attribute("id");
            changer = id == null ? null : GlobalSearchDataTables.ChangerDictionary[id];
        }

        public string IsTypeSelected(string className, string typeID)
        {
            XElement item = SearchConditionXMLTool.GetTypeElement(selectElement, className, typeID);
            if (item == null)
            {
                return "false";
            }
            else
            {
                return "true";
            }
        }

        public string IsItemSelected(string className, string typeID, string itemID)
        {
            // Content items come from the selection, where any item that is found counts as
            // selected. Items of other classes come from the filter and need select="true".
            if (string.Equals(className, "content"))
            {
                XElement item = SearchConditionXMLTool.GetItemElement(selectElement, changer, className, typeID, itemID);
                if (item == null)
                {
                    return "false";
                }
                else
                {
                    return "true";
                }
            }
            else
            {
                if (databaseFilterElement == null)
                {
                    return "false";
                }

                //原本問題文が入ったDatabaseFilter.xmlから検索する。
                XElement item = SearchConditionXMLTool.GetItemElement(databaseFilterElement, changer, className, typeID, itemID);
                if (item == null)
                {
                    return "false";
                }
                else
                {
                    //select=false場合も、あるかもしれない DatabaseFilter.xml のため。
                    if (string.Equals((string)item.Attribute("select"), "true"))
                    {
                        return "true";
                    }
                    else
                    {
                        return "false";
                    }
                }
            }
        }

        public string IsSelecterSelected(string className, string typeID, string itemID)
        {
            // Selectors are never reported as selected for a theme.
            return "false";
        }

        public string GetInputBoxValue(string className, string typeID, string itemID)
        {
            // No input-box values are carried over for a theme.
            return string.Empty;
        }

        public XElement GetFreewords()
        {
            // Freewords are always empty here, a new element on each call.
            return new XElement("freewords");
        }

        private XElement selectElement;
        private XElement databaseFilterElement;
        private ItemIDChanger changer;
    }
}
