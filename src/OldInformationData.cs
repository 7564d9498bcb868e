/*
 * Translates between a line-based condition text and XML search-condition elements. The text has
 * section headers such as [科目単元テーマ] and [属性], content lines L<level>=name, key lines KEY<n>=names,
 * and free-word and AND/OR lines. The three-argument CreateConditionElement mirrors the text as an
 * information element holding nested content items and option type items. The target overload
 * instead resolves each name to an id in a data document, joins the ids into the tab-separated
 * oldInformationString, hands that to ProblemInfoConverter, and then adds free-word and
 * search-type settings. CreateOldString goes the other way, writing a stored information element
 * back into this text. The id strings, free-word settings, search type and column names live in
 * instance fields that are only appended to or overwritten, so values from earlier calls on the
 * same instance carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlania.CYTETEC.PrintCreator;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using Dorlania.CYTETEC.PrintCreator.Search.ProblemInfoXML;

namespace Dorlania.CYTETEC.PrintCreator.Search
{
    class OldInformationData
    {
        #region フィールド

        /// <summary>
        /// Display names indexed by column: index 0 names the content items element, and indexes 1
        /// to 5 name the type elements built from KEY1 to KEY5 lines. The three-argument
        /// CreateConditionElement can overwrite entries, and the new names stay for later calls.
        /// </summary>
        private string[] defaultName = new string[]
        {
            "目次",     //階層1
            "難易度",   //属性1
            "キーワード",//属性2
            "出典1", //ソース1
            "出典2",
            "出典3" 
        };

        /// <summary>
        /// Upper bound on the leaf items CreateOldString writes; the depth-first walk stops once
        /// four leaves have been written.
        /// </summary>
        private const int contentCountMax = 4;
        private const int targetCountMax = 1;
        private const int sourceCountMax = 1;

        //目次
        private const string contentSearchConditionSectionName = @"[階層検索条件]";
        private const string contentProblemInformationSectionName = @"[科目単元テーマ]";
        private const string contentKeyHeader = @"L";
        /// <summary>
        /// Deepest level CreateOldString writes; items below L3 are left out.
        /// </summary>
        private const int contentLevelMax = 3; //配列

        //属性
        private const string conditionSearchConditionSectionName = @"[通常検索条件]";
        private const string conditionProblemInformationSectionName = @"[属性]";
        private const string conditionKeyHeader = @"KEY";
        private const int conditionMax = 5; //配列

        /// <summary>
        /// Prefixes for the free-word text, its type bit flags and the AND/OR flag; in each case
        /// the value is the rest of the line after the prefix.
        /// </summary>
        private const string freeWordKeyName = @"SERCH_T=";
        private const string freeWordTypeKeyName = @"SERCH_TYPE=";
        private const string searchTypeKeyName = @"KWD_ANDOR=";

        /// <summary>
        /// Semicolon-joined id lists filled by setID: contentIDs from content lines, and key1IDs to
        /// key5IDs from KEY1 to KEY5 lines. Nothing resets them between calls.
        /// </summary>
        private string contentIDs = string.Empty;
        private string key1IDs = string.Empty;
        private string key2IDs = string.Empty;
        private string key3IDs = string.Empty;
        private string key4IDs = string.Empty;
        private string key5IDs = string.Empty;

        //フリーワードデータ
        private string freeWordString = string.Empty;
        /// <summary>
        /// Bit flags read from the SERCH_TYPE line: bit 1 adds a title free word, bit 2 a problem
        /// free word marked isquestion, and bit 4 one marked isexplanation.
        /// </summary>
        private int freeWordType = 0;

        //AND OR 情報
        private string searchType;

        #endregion



        #region プロパティ

        //コンテンツを作成するのに必要な情報
        private XElement oldInformationElement { get; set; }
        /// <summary>
        /// Name attribute of the information element last read by CreateOldString, or empty when
        /// that attribute is missing.
        /// </summary>
        public string OldDbName { get; private set; }

        private string oldInformationString
        {
            get
            {
                // Six tab-separated fields in fixed order, content ids first and then key 1 to key
                // 5 ids. An empty field still keeps its tab, so the positions ProblemInfoConverter
                // reads do not shift.
                return this.contentIDs + "\t" + this.key1IDs + "\t" + this.key2IDs + "\t" + this.key3IDs + "\t" + this.key4IDs + "\t" + this.key5IDs;
            }
        }

        #endregion



        #region パブリック メソッド

        /// <summary>
        /// Builds an information element that mirrors the condition text without resolving ids.
        /// Item column/name pairs from tempDocument rename defaultName entries first, so the items
        /// elements that createConditionString adds afterwards carry the new names; dbName becomes
        /// the name attribute.
        /// </summary>
        public XElement CreateConditionElement(string[] conditionLines, XDocument tempDocument, string dbName)
        {
            oldInformationElement = new XElement("information");

            if (tempDocument != null)
            {
                XElement problemElement = tempDocument.Element("problem");
                if (problemElement != null)
                {
                    XElement itemsElement = problemElement.Element("items");
                    if (itemsElement != null)
                    {
                        IEnumerable<XElement> itemElements = itemsElement.Elements("item");
                        foreach (XElement itemElement in itemElements)
                        {
                            int column;
                            // Only items whose column parses as an integer and whose name is not
                            // blank rename an entry; the column is used directly as the array
                            // index.
                            if (int.TryParse((string)itemElement.Attribute("column"), out column))
                            {
                                string name = (string)itemElement.Attribute("name");
                                if (!string.IsNullOrWhiteSpace(name))
                                {
                                    this.defaultName[column] = name;
                                }
                            }
                        }
                    }
                }
            }

            this.createConditionString(conditionLines);

            if (oldInformationElement != null)
            {
                oldInformationElement.SetAttributeValue("name", dbName);
            }

            return oldInformationElement;
        }

        //ターゲットファイル検索の場合
        public XElement CreateConditionElement(string[] conditionLines, XDocument dataDocument, string cdRomId, Target target)
        {
            if (conditionLines == null)
            {
                return null;
            }

            if (dataDocument == null)
            {
                return null;
            }

            // Content names are matched against the content items of the data document; a null
            // result makes convertContentLines record no content ids.
            var contentItemsElement = GlobalMethod.GetItemsElement(dataDocument.Root, "content");

            #region DBのキー情報をIDに変換

            string searchConditionSection = string.Empty;
            int contentLevel = 1;

            // Each section handler reports through out i the last line it consumed, so the loop's
            // increment resumes at the line after it. Condition sections read through to the last
            // line, so a section header that comes after one is never dispatched.
            for (int i = 0; i < conditionLines.Count(); i++)
            {
                switch (conditionLines.ElementAtOrDefault(i))
                {
                    case contentSearchConditionSectionName:
                    case contentProblemInformationSectionName:
                        this.convertContentLines(conditionLines, i + 1, contentLevel, contentItemsElement, out i);
                        break;
                    case conditionSearchConditionSectionName:
                    case conditionProblemInformationSectionName:
                        this.convertConditionLines(conditionLines, i + 1, dataDocument, out i, ref searchConditionSection);
                        break;
                }
            }

            #endregion

            //フリーワードがすべてのページを示している場合は異体字検索フラグとして使用する
            if (this.freeWordString.Count() == 6 && this.freeWordString.StartsWith("%") && this.freeWordString.EndsWith("%"))
            {
                // For a value such as %ABCD%, the ids collected above stay in the fields but no
                // element is returned.
                return null;
            }

            #region 問題抽出条件を作成

            //IDを取得して条件ファイルを作成する
            var converter = new ProblemInfoConverter(cdRomId, target, this.oldInformationString, false);
            // ProblemInfoConverter receives the six tab-separated id lists; a null result skips
            // every addition below, and null is returned.
            this.oldInformationElement = converter.GetProblemInfo();
            if (this.oldInformationElement != null)
            {
                //  フリーワード
                if (!string.IsNullOrWhiteSpace(this.freeWordString))
                {
                    XElement freeWordsElement = new XElement("freewords");
                    this.oldInformationElement.Add(freeWordsElement);
                    // freeWordType bits decide where the free word goes. With 5 (binary 101), a
                    // title freeword and a problem element marked isexplanation are added; with 0,
                    // the freewords element stays empty.
                    if ((this.freeWordType & 1) == 1)
                    {
                        freeWordsElement.Add(new XElement("title",
                            new XElement("freeword", this.freeWordString)));
                    }
                    var problemElement = new XElement("problem");
                    bool hasValue = false;
                    if ((this.freeWordType & 2) >> 1 == 1)
                    {
                        problemElement.SetAttributeValue("isquestion", "true");
                        hasValue = true;
                    }
                    if ((this.freeWordType & 4) >> 2 == 1)
                    {
                        problemElement.SetAttributeValue("isexplanation", "true");
                        hasValue = true;
                    }

                    // The problem element is attached only when bit 2 or bit 4 is set.
                    if (hasValue)
                    {
                        problemElement.Add(new XElement("freeword", this.freeWordString));
                        freeWordsElement.Add(problemElement);
                    }
                }

                //and orについて
                XElement optionItems = GlobalMethod.GetItemsElement(oldInformationElement, "option");
                // The AND/OR choice is copied onto the option items and each of its type elements.
                // When no KWD_ANDOR line was read, searchType is null, and SetAttributeValue
                // removes any such attribute instead.
                if (optionItems != null)
                {
                    optionItems.SetAttributeValue("searchtype", this.searchType);
                    foreach (var typeElement in optionItems.Elements("type"))
                    {
                        typeElement.SetAttributeValue("searchtype", this.searchType);
                    }
                }

                this.oldInformationElement.SetAttributeValue("id", target.ID);
            }

            #endregion

            return this.oldInformationElement;
        }

        //表示コンテンツが更新されるときconditionを更新する為に情報を取得する
        public string CreateOldString(XElement problemInformationElement, string source)
        {
            // Writes the first information child back into condition text with newline breaks. It
            // first adds a [科目単元テーマ] section of L lines, taken depth-first from the content
            // type/item tree. For a non-blank source it then adds a [属性] section with one KEY5
            // line. Both headers are ones the CreateConditionElement overloads dispatch on.
            if (problemInformationElement == null)
            {
                return null;
            }

            //入力IDから条件を作成
            XElement informationElement = problemInformationElement.Elements("information").FirstOrDefault();
            if (informationElement == null)
            {
                return null;
            }
            this.OldDbName = (string)informationElement.Attribute("name") ?? string.Empty;

            #region コンテンツ作成

            //開始タグ
            string registerString = contentProblemInformationSectionName;
            registerString += "\n";

            XElement contentItemsElement = GlobalMethod.GetItemsElement(informationElement, "content");
            if (contentItemsElement != null)
            {
                // Flattens the items directly under every content type into one sequence, so type
                // elements write no L line of their own and their items start at level 1.
                var contentItemElements = from type in contentItemsElement.Elements("type")
                                          from item in type.Elements("item")
                                          select item;

                int registerCount = 0;
                foreach (var itemElement in contentItemElements)
                {
                    this.createOldString(itemElement, 1, ref registerCount, ref registerString);
                    // The recursive call checks the same limit, but this break stops the loop from
                    // visiting further top-level items once four leaves are written.
                    if (registerCount >= contentCountMax)
                    {
                        break;
                    }
                }
            }

            #endregion

            #region ソース作成

            if (!string.IsNullOrWhiteSpace(source))
            {
                //開始タグ
                registerString += conditionProblemInformationSectionName;
                registerString += "\n";

                // The whole source string becomes the KEY5 value, which the id-resolving path
                // later matches against the source items of the data document.
                registerString += string.Format("{0}{1}{2}{3}{4}", conditionKeyHeader, 5, "=", source, "\n");
            }

            #endregion

            return registerString;
        }

        #endregion



        #region プライベート メソッド


        //条件XMLを要素→文字列→要素に変換している
        private void createOldString(XElement registerItem, int lev, ref int registerCount, ref string registerString)
        {
            //4項目以上は無視
            if (registerCount >= contentCountMax)
            {
                return;
            }

            // Items deeper than level 3 are dropped without being written or counted, so a level-3
            // item that has children adds no leaf toward the limit of four.
            if (lev > contentLevelMax)
            {
                return;
            }

            // Each visited item writes L<level>=name before its children, depth-first, and an item
            // with no child items counts as one leaf. For A with children B and C followed by D,
            // the text gains L1=A, L2=B, L2=C, L1=D, and registerCount reaches 3.
            registerString += string.Format("{0}{1}{2}", contentKeyHeader, lev, "=");
            registerString += (string)registerItem.Attribute("name");
            registerString += "\n";

            var itemElements = registerItem.Elements("item");
            if (itemElements == null || itemElements.Count() < 1)
            {
                registerCount++;
                return;
            }

            foreach (var itemElement in itemElements)
            {
                this.createOldString(itemElement, lev + 1, ref registerCount, ref registerString);
                if (registerCount >= contentCountMax)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Builds the XML-mirroring form. A content items element named after defaultName[0] is
        /// added first; then each content section fills it with nested item elements, and each
        /// condition section appends its own option items element.
        /// </summary>
        private void createConditionString(string[] conditionLines)
        {
            if (conditionLines == null)
            {
                return;
            }

            //条件ファイル情報をそのまま要素に変換しているだけ

            if (this.oldInformationElement == null)
            {
                return;
            }

            XElement contentItemsElement = new XElement("items",
                new XAttribute("class", "content"),
                new XAttribute("name", this.defaultName.FirstOrDefault()));

            oldInformationElement.Add(contentItemsElement);

            string searchConditionSection = string.Empty;
            int contentLevel = 1;

            //コンテンツだけ同じ条件文に複数の形式を格納しているので階層化する
            for (int i = 0; i < conditionLines.Count(); i++)
            {
                // Sections are dispatched as in the target overload of CreateConditionElement, but
                // here they build elements instead of collecting ids.
                switch (conditionLines.ElementAtOrDefault(i))
                {
                    case contentSearchConditionSectionName:
                    case contentProblemInformationSectionName:
                        this.convertContentLines(conditionLines, i + 1, contentLevel, out i, contentItemsElement);
                        break;
                    case conditionSearchConditionSectionName:
                    case conditionProblemInformationSectionName:
                        this.convertConditionLines(conditionLines, i + 1, out i, ref searchConditionSection);
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves content lines to ids, starting at startNo with levNo as the current level; the
        /// direct children of searchElement are matched by name. A match is held until the next
        /// same-level line, a shallower line, a non-L line or the end, and then its ids go to
        /// contentIDs. When deeper lines follow a match, the ids come from the children instead.
        /// Returns false with endNo just before a shallower line, so the caller reads that line,
        /// and true when the section has ended.
        /// </summary>
        private bool convertContentLines(string[] contentLines, int startNo, int levNo, XElement searchElement, out int endNo)
        {
            endNo = startNo;

            if (searchElement == null)
            {
                return true;
            }

            int contentLevel;
            // Skips the header, the one-digit level and '=', so L2=Math gives Math; only the
            // character right after L is read as the level.
            int trimCount = contentKeyHeader.Count() + 2;//レベル + '='

            IEnumerable<XElement> parentTypeElements = null;//自身の親

            for (int i = startNo; i < contentLines.Count(); i++)
            {
                string conditionLine = contentLines.ElementAtOrDefault(i);
                if (conditionLine.StartsWith(contentKeyHeader))
                {
                    if (int.TryParse(conditionLine.Substring(contentKeyHeader.Count(), 1), out contentLevel))
                    {
                        if (contentLevel < levNo)//親または親の階層以上
                        {
                            // Pending matches are recorded before returning; endNo points one line
                            // earlier, so the caller's loop reads the shallower line next.
                            this.setID(parentTypeElements, ref contentIDs);
                            endNo = i - 1;
                            return false;
                        }
                        else if (contentLevel > levNo)//子以下
                        {
                            // A deeper line with no pending match, or whose match query finds
                            // nothing, is skipped.
                            if (parentTypeElements != null)
                            {
                                // Every candidate parent scans the same child lines from childNo,
                                // and all of them end at the same line.
                                int childNo = i;
                                bool childEnded = false;
                                foreach (var parentTypeElement in parentTypeElements)
                                {
                                    //子階層に、自身の親がいる場合はそのままさらに下に続ける
                                    //自身の親は複数の場合があるので全パターンを調べるが、
                                    //本来はどこに所属するかはっきりさせておくべきだった
                                    childEnded |= this.convertContentLines(contentLines, childNo, contentLevel, parentTypeElement, out i);
                                }
                                // Trace: A (id 10) holds B (id 11) and C (id 12), and the lines
                                // are L1=A, L2=B, L2=C, [属性]. The child call records B and C, ends
                                // at the header and returns true, so contentIDs becomes 11;12 and
                                // A itself is never recorded.
                                if (childEnded)
                                {
                                    endNo = i;
                                    return true;
                                }
                                // After the children stop at a shallower line, the parents are
                                // dropped so their own ids are not recorded. Further deeper lines
                                // are skipped until a new same-level match.
                                parentTypeElements = null;
                            }
                        }
                        else//同階層
                        {
                            this.setID(parentTypeElements, ref contentIDs);//一つ前で記憶していた階層のIDをレジストリに変換

                            // Every direct child with this name becomes a candidate; the query
                            // runs only when setID or the deeper-line loop enumerates it.
                            string name = conditionLine.Substring(trimCount);

                            //コンテンツ要素を検索
                            parentTypeElements = from e in searchElement.Elements()
                                                 where (string)e.Attribute("name") == name
                                                 select e;
                        }
                    }
                }
                else //コンテンツではないので抜ける（コンテンツは少なくても子は作れるので取りあえず作っておくこと）
                {
                    this.setID(parentTypeElements, ref contentIDs);
                    endNo = i - 1;
                    return true;
                }
                endNo = i;
            }
            // The lines ran out, so the pending match is recorded here too.
            this.setID(parentTypeElements, ref contentIDs);
            return true;
        }

        //OLD帳票XMLのコンテンツ要素をこれに変換
        private bool convertContentLines(string[] contentLines, int startNo, int levNo, out int endNo, XElement rootElement)
        {
            // Adds an item element under rootElement for each line at level levNo and nests deeper
            // lines under the latest one by recursion. The return value and endNo follow the same
            // rules as the id-resolving overload.
            endNo = startNo;

            // A null rootElement returns false with endNo at startNo, so the caller's loop moves
            // past that line; a deeper line that comes before any same-level item is dropped this
            // way.
            if (rootElement == null)
            {
                return false;
            }

            int contentLevel;
            int trimCount = contentKeyHeader.Count() + 2;//レベル + '='

            XElement itemElement = null;//自身の親

            for (int i = startNo; i < contentLines.Count(); i++)
            {
                string conditionLine = contentLines.ElementAtOrDefault(i);
                if (conditionLine.StartsWith(contentKeyHeader))
                {
                    if (int.TryParse(conditionLine.Substring(contentKeyHeader.Count(), 1), out contentLevel))
                    {
                        if (contentLevel < levNo)//親または親の階層以上
                        {
                            endNo = i - 1;
                            return false;
                        }
                        else if (contentLevel > levNo)//子以下
                        {
                            // The child call starts on this same line, so it creates the first
                            // child item; false means it stopped just before a shallower line,
                            // which this loop reads next.
                            if (this.convertContentLines(contentLines, i, contentLevel, out i, itemElement))
                            {
                                endNo = i;
                                return true;
                            }
                            // Further deeper lines need a new same-level item first; until one
                            // appears, they reach a null parent and are dropped.
                            itemElement = null;
                        }
                        else//同階層
                        {
                            string name = conditionLine.Substring(trimCount);

                            // For L1=A, L2=B, L1=C, this gives items A and C under the root, with
                            // B inside A.
                            itemElement = new XElement("item", new XAttribute("name", name));
                            rootElement.Add(itemElement);
                        }
                    }
                }
                else //コンテンツではないので抜ける
                {
                    endNo = i - 1;
                    return true;
                }
                endNo = i;
            }
            return true;
        }

        /// <summary>
        /// Reads condition lines through to the last line and never stops at a new header. KEY1 and
        /// KEY4 names resolve against component items, KEY2 against option, KEY3 against target and
        /// KEY5 against source, each appending ids to its own key field. A later free-word,
        /// free-word type or AND/OR line overwrites an earlier one.
        /// </summary>
        private void convertConditionLines(string[] conditionLines, int startNo, XDocument dataDocument, out int endNo, ref string conditionIDs)
        {
            endNo = startNo;

            if (dataDocument == null)
            {
                return;
            }

            XElement componentElement = GlobalMethod.GetItemsElement(dataDocument.Root, "component");
            XElement optionElement = GlobalMethod.GetItemsElement(dataDocument.Root, "option");
            XElement sourceElement = GlobalMethod.GetItemsElement(dataDocument.Root, "source");
            XElement targetElement = GlobalMethod.GetItemsElement(dataDocument.Root, "target");

            int conditionCount;
            // Skips KEY, the one-digit key number and '=', so a KEY3 line yields its tab-separated
            // names.
            int trimCount = conditionKeyHeader.Count() + 2;//KEY + レベル + '='

            for (int i = startNo; i < conditionLines.Count(); i++)
            {
                string conditionLine = conditionLines.ElementAtOrDefault(i);
                if (conditionLine.StartsWith(conditionKeyHeader))
                {
                    if (int.TryParse(conditionLine.Substring(conditionKeyHeader.Count(), 1), out conditionCount))
                    {
                        string nameValue = conditionLine.Substring(trimCount);
                        if (!string.IsNullOrWhiteSpace(nameValue))
                        {
                            // Key numbers outside 1 to 5 are ignored.
                            switch (conditionCount)
                            {
                                case 1:
                                    this.convertKeyLine(nameValue, componentElement, ref key1IDs);
                                    break;
                                case 2:
                                    this.convertKeyLine(nameValue, optionElement, ref key2IDs);
                                    break;
                                case 3:
                                    this.convertKeyLine(nameValue, targetElement, ref key3IDs);
                                    break;
                                case 4:
                                    this.convertKeyLine(nameValue, componentElement, ref key4IDs);
                                    break;
                                case 5:
                                    this.convertKeyLine(nameValue, sourceElement, ref key5IDs);
                                    break;
                            }
                        }
                    }
                }
                else if (conditionLine.StartsWith(freeWordKeyName))
                {
                    this.freeWordString = conditionLine.Substring(freeWordKeyName.Count());
                }
                else if (conditionLine.StartsWith(freeWordTypeKeyName))
                {
                    if (!int.TryParse(conditionLine.Substring(freeWordTypeKeyName.Count()), out this.freeWordType))
                    {
                        this.freeWordType = 0;
                    }
                }
                else if (conditionLine.StartsWith(searchTypeKeyName))
                {
                    int value;
                    if (!int.TryParse(conditionLine.Substring(searchTypeKeyName.Count()), out value))
                    {
                        value = 0;
                    }

                    // 0 or an unparsable value selects or; any other number selects and.
                    this.searchType = (value == 0) ? "or" : "and";
                }

                endNo = i;
            }
        }

        //帳票XMLの特定分類で検索に使用する要素を特定分類とともに問題抽出条件XMLに配置する
        private void convertConditionLines(string[] conditionLines, int startNo, out int endNo, ref string conditionIDs)
        {
            // Copies each KEYn line with a non-blank value into a type element named
            // defaultName[n]. That element holds one item per tab-separated name, and all of them
            // go under a new option items element; like the other overload, this reads to the last
            // line.
            endNo = startNo;

            if (oldInformationElement == null)
            {
                return;
            }

            // A new option items element is added on every call, so two condition sections produce
            // two option elements.
            XElement optionElement = new XElement("items", new XAttribute("class", "option"));
            oldInformationElement.Add(optionElement);

            int conditionCount;
            int trimCount = conditionKeyHeader.Count() + 2;//KEY + レベル + '='

            for (int i = startNo; i < conditionLines.Count(); i++)
            {
                string conditionLine = conditionLines.ElementAtOrDefault(i);
                if (conditionLine.StartsWith(conditionKeyHeader))
                {
                    if (int.TryParse(conditionLine.Substring(conditionKeyHeader.Count(), 1), out conditionCount))
                    {
                        string nameValue = conditionLine.Substring(trimCount);
                        if (!string.IsNullOrWhiteSpace(nameValue))
                        {
                            XElement typeElement = new XElement("type",
                                new XAttribute("name", this.defaultName.ElementAtOrDefault(conditionCount)));

                            string[] itemNames = nameValue.Split('\t');
                            foreach (string itemName in itemNames)
                            {
                                typeElement.Add(new XElement("item", new XAttribute("name", itemName)));
                            }
                            optionElement.Add(typeElement);
                        }
                    }
                }

                endNo = i;
            }
        }

        //特定IDで問題を抽出する為のXMLに利用するキー情報を作成
        private void convertKeyLine(string keyLine, XElement conditionElement, ref string keyIDs)
        {
            if (conditionElement == null)
            {
                return;
            }


            string[] itemNames = keyLine.Split('\t');
            foreach (string key in itemNames)
            {
                // Searches all descendants, not only direct children, and takes the first match in
                // document order; a name with no match adds no id.
                XElement searchElement = conditionElement.Descendants().Where(e => (string)e.Attribute("name") == key).FirstOrDefault();
                this.setID(searchElement, ref keyIDs);
            }

        }

        //IDのみを文字列に変更してレジストリ用の文に変換
        private void setID(IEnumerable<XElement> elements, ref string idString)
        {
            if (elements == null)
            {
                return;
            }

            foreach (var element in elements)
            {
                this.setID(element, ref idString);
            }
        }

        //IDのみを文字列に変更してレジストリ用の文に変換
        private void setID(XElement element, ref string idString)
        {
            if (element == null)
            {
                return;
            }

            // Ids are joined with ';', as in 11;12, and the separator is added only when the
            // string already holds non-blank text.
            if (!string.IsNullOrWhiteSpace(idString))
            {
                idString += ";";
            }
            // Casting a missing attribute to string gives null, and appending null leaves the
            // string unchanged.
            idString += (string)element.Attribute("id");
        }

        #endregion
    }
}
