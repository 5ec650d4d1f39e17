/*
 * Builds PatternData records from a CSV-like pattern table keyed by ID. A row whose first cell
 * starts with "p" is a header, and up to five following rows hold block IDs. Column k of those
 * rows becomes Lines[k], so the rows are transposed into lines. InitByFile parses a file from
 * disk, while Init lazily parses a table asset once. TranslateCoursePatterns looks up a sequence
 * of patterns, mirrors each line and flattens the results into the shared BlockIdData list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SyreVik.Util;
using SyreVik.Framework;

public class PatternData
{
    /// <summary>
    /// Set to the header's first cell with its leading character removed.
    /// </summary>
    public string ID = string.Empty;
    public List<List<string>> Lines = new List<List<string>>();

    /// <summary>
    /// IsBoss is set when any cell equals "B". BossLenght keeps the column index of the last "B"
    /// met in row-by-row order.
    /// </summary>
    public bool IsBoss = false;
    public int BossLenght = 0;
}

public class PatternLoader
{
    /// <summary>
    /// This is both the number of rows read after a header and the line width that
    /// PatternLineTranslate swaps within (cells 0 to 4).
    /// </summary>
    public const int BlockPerLine = 5;

    /// <summary>
    /// Stays null until one of the init methods runs. Because Init returns early once this is set,
    /// the asset is skipped after InitByFile has run.
    /// </summary>
    public static Dictionary<string, PatternData> Patterns = null;

    /// <summary>
    /// The same list instance is cleared and refilled on every translation, and callers receive
    /// that shared instance.
    /// </summary>
    public static List<string> BlockIdData = new List<string>();

    public static void InitByFile( string inPath )
    {
        string theDataString;
        using(StreamReader tfile = new StreamReader(inPath+"/Patterns.csv") )
        {
            theDataString = tfile.ReadToEnd();
        }

        Patterns = new Dictionary<string, PatternData>();
        List<List<string>> uparse = FileReader.ParseDataFile(theDataString);
        for (int i = 0; i < uparse.Count; i++)
        {
            List<string> theCurRow = uparse[i];

            if (!theCurRow[0].StartsWith("p"))
                continue;

            string theNewId = theCurRow[0].Substring(1);

            PatternData thePatternData = new PatternData();
            // Reads up to BlockPerLine rows after the header, or fewer near the end of the data.
            for (int j = i + 1; j < uparse.Count && j <= i + BlockPerLine; j++)
            {
                List<string> theBlockRow = uparse[j];
                for (int k = 0; k < theBlockRow.Count; k++)
                {
                    string theBlockId = theBlockRow[k];
                    // An empty cell ends that row. For example, rows "a,b" and "c,d" give Lines
                    // [[a,c],[b,d]].
                    if (theBlockId.Length > 0)
                    {
                        if (thePatternData.Lines.Count <= k)
                            thePatternData.Lines.Add(new List<string>());
                        thePatternData.Lines[k].Add(theBlockId);

                        if (theBlockId == "B")
                        {
                            thePatternData.IsBoss = true;
                            thePatternData.BossLenght = k;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            thePatternData.ID = theNewId;
            // Dictionary.Add throws on a duplicate ID.
            Patterns.Add(thePatternData.ID, thePatternData);
        }
    }
    /// <summary>
    /// Performs the same parse as InitByFile, but only once, using the "Patterns" table asset from
    /// TableDataManager.
    /// </summary>
    public static void Init()
    {
        if (Patterns != null)
            return;

        Patterns = new Dictionary<string, PatternData>();

        string dataString = GameManager.GetFramework<TableDataManager>().LoadStringTableDataAsset("Patterns");

        List<List<string>> parse = FileReader.ParseDataFile(dataString);
        for(int i=0; i<parse.Count; i++)
        {
            List<string> curRow = parse[i];

            if (!curRow[0].StartsWith("p"))
                continue;

            string newId = curRow[0].Substring(1);

            PatternData patternData = new PatternData();
            for(int j=i+1; j<parse.Count && j<=i+BlockPerLine; j++)
            {
                List<string> BlockRow = parse[j];
                for(int k=0; k<BlockRow.Count; k++)
                {
                    string BlockId = BlockRow[k];
                    if(BlockId.Length>0)
                    {
                        if(patternData.Lines.Count <= k)
                            patternData.Lines.Add(new List<string>());
                        patternData.Lines[k].Add(BlockId);

                        if (BlockId == "B")
                        {
                            patternData.IsBoss = true;
                            patternData.BossLenght = k;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            patternData.ID = newId;
            Patterns.Add(patternData.ID, patternData);
        }

        // Compares the total parsed row count with the number of patterns kept.
        Debug.Log("pattern count" + parse.Count + "  data count:" + Patterns.Count);
    }

    /// <summary>
    /// Returns an index in [0, Count), because the int Random.Range excludes its maximum. It does
    /// not return a pattern ID.
    /// </summary>
    public static int GetRandomPattern()
    {
        Init();
        return Random.Range(0, Patterns.Count);
    }

    public static PatternData GetPattern(string patternId)
    {
        Init();
        // Unknown IDs give null.
        if (!Patterns.ContainsKey(patternId))
            return null;
        return Patterns[patternId];
    }

    public static List<string> TranslateCoursePatterns(List<string> inCoursePatterns)
    {
        if (BlockIdData.Count != 0)
            BlockIdData.Clear();

        for (int i = 0; i < inCoursePatterns.Count; i++)
        {
            // The first character of each course entry is dropped before lookup, so for example
            // "p12" looks up "12". Lines are flattened in order, one after another.
            PatternData inPattern = GetPattern(inCoursePatterns[i].Substring(1));
            List<List<string>> RePattern_Lines = PatternLineTranslate(inPattern.Lines);
            for (int j = 0; j < RePattern_Lines.Count; j++)
            {
                for (int k = 0; k < RePattern_Lines[j].Count; k++)
                {
                    string id = RePattern_Lines[j][k];
                    BlockIdData.Add(id);
                }
            }
        }

		return BlockIdData;
    }
    /// <summary>
    /// Returns the same shared list that TranslateCoursePatterns fills.
    /// </summary>
    public static List<string> GetTranslatedCoursePatterns(List<string> inCoursePatterns)
    {
        TranslateCoursePatterns(inCoursePatterns);
        return BlockIdData;
    }

    /// <summary>
    /// Makes a deep copy, then swaps cells 0↔4 and 1↔3 in every line, which mirrors it: [a,b,c,d,e]
    /// becomes [e,d,c,b,a]. Each line needs at least five cells. Empty input is logged and returned
    /// unchanged.
    /// </summary>
    private static List<List<string>> PatternLineTranslate(List<List<string>> inPatternLine)
    {
        if (inPatternLine.Count == 0 || inPatternLine == null)
        {
            Debug.Log("PatternLineTranslate data error");
            return inPatternLine;
        }

        List<List<string>> rePatternLine = new List<List<string>>();

        for (int i = 0; i < inPatternLine.Count; i++)
        {
            List<string> thePlate = new List<string>();
            for (int j = 0; j < inPatternLine[i].Count; j++)
            {
                thePlate.Add(inPatternLine[i][j]);
            }
            rePatternLine.Add(thePlate);
        }

        for (int i = 0; i < rePatternLine.Count; i++)
        {
            string TempCell = rePatternLine[i][0];
            string TempCell_3 = rePatternLine[i][1];

            rePatternLine[i][0] = rePatternLine[i][4];
            rePatternLine[i][1] = rePatternLine[i][3];

            rePatternLine[i][3] = TempCell_3;
            rePatternLine[i][4] = TempCell;
        }

        return rePatternLine;
    }
}
