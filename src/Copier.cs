/*
 * Writes a selection held by an IConditionSelectInfo into a conditions document in place and
 * returns that same document. For each type in each class it sets select on the type and on its
 * items, recomputes group items bottom-up, and sets the type's noselect flag. It then sets
 * selector choices and input-box values under numberinformation, and finally replaces the
 * freewords element. A null document, root or info returns the document unchanged.
 */
using System.Linq;
using System.Xml.Linq;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    /// <summary>
    /// 選択状態を検索条件に写す
    /// </summary>
    internal static class Copier
    {
        /// <summary>
        /// 選択情報に従って、検索条件のタイプ・項目・小題・数値指定・フリーワードの選択状態を書き換える
        /// </summary>
        /// <param name="doc">検索条件 (conditions)</param>
        /// <param name="info">写す選択情報</param>
        /// <returns>書き換えた検索条件</returns>
        public static XDocument CopySelection(XDocument doc, IConditionSelectInfo info)
        {
            if (doc == null || doc.Root == null || info == null)
            {
                return doc;
            }

            foreach (XElement items in doc.Root.Elements("items"))
            {
                string className = (string)items.Attribute("class");
                foreach (XElement type in items.Elements("type"))
                {
                    string typeID = (string)type.Attribute("id");
                    // null は select 属性を消す (タイプの指定なし)
                    type.SetAttributeValue("select", info.IsTypeSelected(className, typeID));
                    foreach (XElement item in type.Descendants("item"))
                    {
                        // A bool is written as "true" or "false", and a null removes the
                        // attribute; the group step below counts a missing select as "false".
                        item.SetAttributeValue("select", info.IsItemSelected(className, typeID, (string)item.Attribute("id")));
                    }
                    // 子項目を持つ項目 (グループ) は子項目の状態にする (SearchItem と同じ。一部だけ選択なら "null")
                    foreach (XElement group in type.Descendants("item").Where(item => item.Elements("item").Any()).Reverse())
                    {
                        // The sequence is lazy and is read up to twice in the next line.
                        var states = group.Elements("item").Select(item => (string)item.Attribute("select") ?? "false");
                        group.SetAttributeValue("select", states.All(state => state == "true") ? "true" : states.All(state => state == "false") ? "false" : "null");
                    }
                    // 項目がひとつも選択されていないタイプは「選択なし」にする (ItemType.ChangeIsCheckedValue と同じ)
                    bool hasSelectedItem = type.Descendants("item").Any(item => (string)item.Attribute("select") == "true");
                    type.SetAttributeValue("noselect", hasSelectedItem ? "false" : "true");
                }
            }

            XElement numberInformation = doc.Root.Element("numberinformation");
            if (numberInformation != null)
            {
                foreach (XElement selectors in numberInformation.Elements("selectors"))
                {
                    foreach (XElement selectorType in selectors.Elements("selectortype"))
                    {
                        foreach (XElement selector in selectorType.Elements("selector"))
                        {
                            // The selector id is read from an id child element, not from an
                            // attribute.
                            selector.SetAttributeValue("select", info.IsSelecterSelected((string)selectors.Attribute("class"), (string)selectorType.Attribute("id"), (string)selector.Element("id")));
                        }
                    }
                }
                foreach (XElement inputBoxes in numberInformation.Elements("inputboxes"))
                {
                    foreach (XElement inputBox in inputBoxes.Elements("inputbox"))
                    {
                        string value = info.GetInputBoxValue((string)inputBoxes.Attribute("class"), (string)inputBoxes.Attribute("type"), (string)inputBox.Element("id"));
                        // A null value leaves an empty numbervalue element rather than removing
                        // it.
                        inputBox.SetElementValue("numbervalue", value ?? string.Empty);
                    }
                }
            }

            // Setting null removes the first freewords child, and the info's freewords are then
            // appended at the end of the root.
            doc.Root.SetElementValue("freewords", null);
            doc.Root.Add(info.GetFreewords());

            return doc;
        }
    }
}
