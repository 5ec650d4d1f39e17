/*
 * Splits CSV in a single pass: a quoted flag and a lineHasText flag track state while characters
 * are appended to the current cell, a comma closes a cell, and a line break closes a row.
 */
using System.Collections.Generic;
using System.Text;

namespace SyreVik.Util
{
    public class FileReader
    {
        /// <summary>
        /// Splits CSV text into rows of cells. Quoted cells may hold commas, line breaks and doubled quotes; empty lines are skipped.
        /// </summary>
        public static List<List<string>> ParseDataFile(string inText)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            // Set by any character, comma or quote, so blank lines make no row but a line holding
            // one comma makes two empty cells.
            bool lineHasText = false;

            for (int i = 0; i < inText.Length; ++i)
            {
                char c = inText[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote yields one literal quote, and the second is
                    // skipped.
                    if (c == '"' && i + 1 < inText.Length && inText[i + 1] == '"')
                    {
                        cell.Append('"');
                        ++i;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        cell.Append(c);
                    }
                    continue;
                }

                // Quotes may open mid-cell and text may follow the closing one, so a"b,c"d is one
                // cell: ab,cd.
                if (c == '"')
                {
                    quoted = true;
                    lineHasText = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    lineHasText = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    // CRLF counts as one break, not two.
                    if (c == '\r' && i + 1 < inText.Length && inText[i + 1] == '\n')
                    {
                        ++i;
                    }
                    if (lineHasText)
                    {
                        row.Add(cell.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    cell.Length = 0;
                    lineHasText = false;
                }
                else if (c != '\uFEFF')
                {
                    // Any other character is kept; a byte order mark is dropped wherever it
                    // appears outside quotes.
                    cell.Append(c);
                    lineHasText = true;
                }
            }
            // Flushes the last row when the text lacks a final line break.
            if (lineHasText)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
