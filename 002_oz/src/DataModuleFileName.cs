/*
 * Builds a module file path in the given directory by joining a local-time stamp, a process-wide
 * sequence number that rises by one on every call, and the ".sdm" extension.
 */
using System;
using System.Globalization;
using oz.util;

internal sealed class DataModuleFileName {
    private static int s_sequence = 0;
    private static readonly IFormatProvider s_format = new CultureInfo(string.Empty, false);

    public static string CreateFileName(string baseDirectory) {
        string timestamp = DateTime.Now.ToString("yyyy.MM.dd.hh.mm.ss", s_format);
        string name = string.Format("{0}.#{1}.sdm", timestamp, s_sequence++);
        return OZString.MakeFilePath(new string[] { baseDirectory, name });
    }
}
