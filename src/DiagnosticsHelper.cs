/*
 * Times one code span at a time with a single shared stopwatch and label, so a new WatchStart
 * replaces any running measurement.
 */
using System.Diagnostics;

//量測一段程式的執行時間, 結果寫到 log
public static class DiagnosticsHelper
{
    private static readonly Stopwatch _watch = new Stopwatch();
    private static string _label = string.Empty;

    public static void WatchStart(string inLabel)
    {
        _label = inLabel;
        _watch.Reset();
        _watch.Start();
    }

    public static void WatchStop()
    {
        _watch.Stop();
        UnityEngine.Debug.Log(_label + " spend [" + _watch.ElapsedMilliseconds + "] ms");
    }
}
