/*
 * Reports errors by writing one line per report to standard error. The shorter overloads fill in
 * the flags (showUser false unless given, log false, trace true), and the resource-ID overload
 * first looks up the source text through ResourceKey; every path ends in the six-argument
 * overload, which does the printing.
 */
using System;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.ErrorReporter
{
    public enum ErrorLevel
    {
        Internal,
        Warning,
        Error,
        Severe,
        Terminating
    }

    /// <summary>
    /// Reports the program's errors: each report is written to standard error.
    /// </summary>
    public static class ErrorReporter
    {
        public enum eResourceIDString
        {
            Database
        }

        public static void ReportError(string source, ErrorLevel level, string message)
        {
            ReportError(source, level, message, false, false, true);
        }

        public static void ReportError(string source, ErrorLevel level, string message, bool showUser)
        {
            ReportError(source, level, message, showUser, false, true);
        }

        public static void ReportError(eResourceIDString source, ErrorLevel level, string message, bool showUser, bool log, bool trace)
        {
            ReportError(ResourceKey.GetString(source), level, message, showUser, log, trace);
        }

        public static void ReportError(string source, ErrorLevel level, string message, bool showUser, bool log, bool trace)
        {
            // The level prints as its enum name, so source "Db", level Error and message "m" give
            // "Db [Error]: m".
            Console.Error.WriteLine("{0} [{1}]: {2}", source, level, message);
        }
    }
}
