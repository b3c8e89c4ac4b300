/*
 * Splits text on tab characters and returns the field at the given index, stepping back to earlier
 * fields while they are empty.
 */
using System;

namespace PelveDor.NextStation.Converter
{
    internal static class TextSplitter
    {
        /// <summary>
        /// Horizontal Tab で文字列を分割し、番号に対応する文字列を抽出します。
        /// </summary>
        /// <param name="source">抽出元の文字列。</param>
        /// <param name="index">抽出する文字列の番号。</param>
        /// <returns></returns>
        internal static string SplitWithHorizontalTab(string source, int index)
        {
            var texts = source.Split('\t');
            // Example: "a\t\tc" with index 5 is clamped to 2 and returns "c"; with index 1 the
            // empty field makes it step back and return "a". Field 0 is returned even when it is
            // empty, and a negative index also returns it.
            if (index >= texts.Length) index = texts.Length - 1;
            while (index > 0)
            {
                if (texts[index] != string.Empty) return texts[index];
                index--;
            }
            return texts[0];
        }
    }
}
