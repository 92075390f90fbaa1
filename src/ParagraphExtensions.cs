/*
 * Inserts text into a paragraph just ahead of its first character that is not a space, tab,
 * carriage return or line feed, and appends the text to an empty paragraph.
 */
using System;
using Novacode;

namespace MarkDocuments
{
    public static class ParagraphExtensions
    {
        public static void InsertTextBeforeFirstVisibleChar(this Paragraph par, String text)
        {
            string parText = par.Text;
            if(parText == ""){
                par.InsertText(text, false);
                return;
            }
            int nPos = 0;
            for (; nPos <= parText.Length - 1; nPos++)
            {
                char chr = parText[nPos];
                if ((chr == ' ' || chr == '\t' || chr == '\r' || chr == '\n') == false)
                    break;
            }

            // For all-whitespace text such as " \t", the loop ends at 2, which is clamped to 1, so
            // the text goes in before the tab.
            if (nPos > parText.Length - 1)
                nPos = parText.Length - 1;

            par.InsertText(nPos, text, false);
        }
    }
}
