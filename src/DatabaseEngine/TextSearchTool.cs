/*
 * Turns a search string into word groups. SplitByWord separates quoted phrases, using straight or
 * curly quotes, from unquoted text, and splits only the unquoted parts on half-width and
 * full-width spaces. Quoted phrases stay whole with their quote marks. CombineOrCondition then
 * groups the word list around OR tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlania.CYTETEC.PrintCreator.Search.DatabaseEngine
{
    /// <summary>
    /// テキスト以下の検索を処理するためのツールです。
    /// </summary>
    internal static class TextSearchTool
    {
        /// <summary>
        /// ダブルクォーテーションとスペースを考慮した分割を行います。
        /// 引用符でくくられた文字列は分割されません。
        /// </summary>
        /// <param name="condition">検索条件。</param>
        /// <returns>分割した文字列情報。</returns>
        public static IEnumerable<string> SplitByWord(string condition)
        {
            var subResult = splitByDoubleQuotations(condition);
            // Example: a "b c" d splits into the pieces "a ", "\"b c\"" and " d", which become the
            // words a, "b c" with its quotes, and d.
            var result = subResult.SelectMany(subCondition => 
                splitBySpace(subCondition), (subCondition, word) => word);

            return result;
        }

        /// <summary>
        /// ダブルクォーテーションを考慮して文字列を分割します。
        /// 引用符でくくられた文字列は分割されません。
        /// </summary>
        /// <param name="condition">検索条件。</param>
        /// <returns>分割した文字列情報。</returns>
        private static IEnumerable<string> splitByDoubleQuotations(string condition)
        {
            if (condition == null) { return null; }
            // ダブルクォート・文字・ダブルクォート・文字・ダブルと条件の近い正規表現パターン
            Regex regex = new Regex("^([^\"“”]*)(?:([\"“”][^\"“”]*[\"“”])([^\"“”]*))*$");
            var match = regex.Match(condition);
            if (!match.Success) { 
                // ダブルクォート終了がない場合、ダブルクォートため付加して再問い合わせ
                match = regex.Match(condition + "\"");
                if (!match.Success) {
                    return null; 
                }                
            }
            
            List<string> result = new List<string>();
            // Group 1 always exists, possibly as an empty string, and empty pieces are dropped
            // later by the space split.
            result.Add(match.Groups[1].Value);
            // Groups 2 and 3 capture once per repetition, so their captures pair up by index and
            // are added in text order.
            for (int i = 0; i < match.Groups[2].Captures.Count; i++)
            {
                result.Add(match.Groups[2].Captures[i].Value);
                result.Add(match.Groups[3].Captures[i].Value);
            }
            
            return result;
        }

        /// <summary>
        /// スペースを考慮して条件文字列を分割します。
        /// スペースと全角スペースを区切り文字とします。
        /// なお、引用符でくくられた文字列は分割されません。
        /// </summary>
        /// <param name="subCondition">検索条件。</param>
        /// <returns>分割した文字列情報。</returns>
        private static IEnumerable<string> splitBySpace(string subCondition)
        {
            if (subCondition == null) { return null; }
            // Only a piece that is entirely one quoted segment is kept whole.
            Regex regex = new Regex("^[\"“”][^\"“”]*[\"“”]$");

            // 引用符でくくられている場合、スペースで分割しない
            var match = regex.Match(subCondition);
            if (match.Success)
            {
                var result = new List<string>();
                result.Add(subCondition);
                return result;
            }

            // 引用符でくくられていない場合、空文字をオプションにしてスペースで分割して返す
            char[] separator = { ' ', '　' };
            // RemoveEmptyEntries drops the empty strings produced by runs of spaces and by empty
            // unquoted pieces.
            return subCondition.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// OR条件を区切りとしてグループ化して結合します。
        /// OR条件は削除されます。
        /// 
        /// </summary>
        /// <example>
        /// 
        /// <para>
        /// "あ, い, う, OR, え, お, か, OR, く, け" という入力に対して、
        /// [[あ, い, う], [え, お, か], [く, け]] を返却します。
        /// </para>
        /// 
        /// </example>
        /// <param name="words">単語リスト。</param>
        /// <returns>OR条件で結合した単語情報。</returns>
        public static IEnumerable<IEnumerable<string>> CombineOrCondition(
            IEnumerable<string> words)
        {
            if (words == null) { return null; }

            List<IEnumerable<string>> result = new List<IEnumerable<string>>();
            string[] arr = words.ToArray();

            // Each word becomes its own group unless OR tokens chain it to the following words.
            // For example, a b OR c d gives [[a], [b, c], [d]].
            for (int i = 0; i < arr.Length; i++)
            {
                int j = i;
                // This steps two at a time while the next word is OR, so j ends on the last word
                // of a chain such as x OR y OR z.
                for (; j + 1 < arr.Length && equalsOr(arr[j + 1]); j += 2) ;
                // A trailing OR pushes j past the end; clamping it turns a, OR into [[a]].
                if (j >= arr.Length) { j = arr.Length - 1; }
                List<string> combine = new List<string>();
                for (int k = i; k <= j; k++)
                {
                    // OR tokens are skipped, so a leading OR followed by a plain word adds an
                    // empty group.
                    if (equalsOr(arr[k])) { continue; }
                    combine.Add(arr[k]);
                }
                result.Add(combine);
                i = j;
            }
            return result;
        }

        /// <summary>
        /// 文字列が半角または全角の "OR" 文字列かどうかを判定します。
        /// </summary>
        /// <param name="text">文字列</param>
        /// <returns>
        /// <para><c>true</c> : "OR" 文字列です。大文字と小文字は区別します。</para>
        /// <para><c>false</c> : "OR" 文字列でありません。</para>
        /// </returns>
        private static bool equalsOr(string text)
        {
            // The comparison is exact, so lowercase "or" is treated as an ordinary word.
            return string.Equals(text, "OR") || string.Equals(text, "ＯＲ");
        }
    }
}
