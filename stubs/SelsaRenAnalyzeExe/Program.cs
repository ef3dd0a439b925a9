// Stands in for SelsaRenAnalyze.exe, the desktop program that the add-in starts from its folder:
// it prints the arguments it was given and, when SELSAREN_ANALYZE_RECORD names a file, appends
// them there as one line.
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        string line = "SelsaRenAnalyze started with " + args.Length + " arguments:" + string.Concat(Array.ConvertAll(args, a => " [" + a + "]"));
        Console.WriteLine(line);
        string record = Environment.GetEnvironmentVariable("SELSAREN_ANALYZE_RECORD");
        if (!string.IsNullOrEmpty(record))
            File.AppendAllText(record, line + Environment.NewLine);
        return 0;
    }
}
