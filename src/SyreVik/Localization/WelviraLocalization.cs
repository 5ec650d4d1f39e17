/*
 * Loads the text table once, on the first access to instance, and keeps only the chosen language's
 * column in a dictionary from key to text. Carriage returns are removed and rows are split on
 * newlines before parsing, so a cell cannot span lines. ParseLine then splits each row into cells.
 * Get returns the key itself when it has no entry.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SyreVik.Localization
{
    // The game's text table: Resources/Localization/Text.csv, a "Key" column and one column per language.
    public class WelviraLocalization
    {
        public const string TablePath = "Localization/Text";

        private static WelviraLocalization _instance;

        public string currentLanguage;

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static WelviraLocalization instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WelviraLocalization();
                }
                return _instance;
            }
        }

        protected WelviraLocalization()
        {
            TextAsset table = Resources.Load<TextAsset>(TablePath);
            string[] lines = table.text.Replace("\r", string.Empty).Split('\n');
            List<string> header = ParseLine(lines[0]);

            // The system language if the table has its column, else the first language column.
            currentLanguage = Application.systemLanguage.ToString();
            int column = header.IndexOf(currentLanguage);
            // IndexOf gives -1 when the language is missing, and 0 would be the Key column, so
            // both cases fall back to column 1.
            if (column < 1)
            {
                column = 1;
                currentLanguage = header[1];
            }

            for (int i = 1; i < lines.Length; i++)
            {
                // Blank lines, such as the one after a trailing newline, are skipped.
                if (lines[i].Length == 0)
                {
                    continue;
                }
                List<string> cells = ParseLine(lines[i]);
                // Rows too short to reach the language column are skipped, and a repeated key
                // keeps the text of its last row.
                if (column < cells.Count)
                {
                    _texts[cells[0]] = cells[column];
                }
            }
        }

        public static string Localize(string inKey)
        {
            return instance.Get(inKey);
        }

        public string Get(string inKey)
        {
            string text;
            if (_texts.TryGetValue(inKey, out text))
            {
                return text;
            }
            return inKey;
        }

        // One CSV row: cells split by commas, a cell in double quotes may hold commas and "" for a quote.
        private static List<string> ParseLine(string inLine)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < inLine.Length; i++)
            {
                char c = inLine[i];
                if (quoted)
                {
                    // Trace: a,"b,c","d""e" gives the cells a, b,c and d"e. Inside quotes a
                    // doubled quote becomes one quote, and the index skips its second half.
                    if (c == '"' && i + 1 < inLine.Length && inLine[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        cell.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // A quote only switches the mode and is not kept, so ab"c,d"e reads as the
                    // single cell abc,de.
                    quoted = true;
                }
                else if (c == ',')
                {
                    cells.Add(cell.ToString());
                    cell.Length = 0;
                }
                else
                {
                    cell.Append(c);
                }
            }
            // The last cell is added after the loop, so an empty line gives one empty cell and a
            // trailing comma gives an empty last cell.
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
