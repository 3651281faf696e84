using System;
using System.Diagnostics;

namespace BelneLia.BatchPlus.ErrorReporter
{
    /// <summary>
    /// The severity of a report.
    /// </summary>
    public enum ErrorLevel { ErrLvlCritErr, ErrLvlMajErr, ErrLvlThd, CRITICAL, DEBUG };

    /// <summary>
    /// Writes the library's reports: lookup failures, unrecognized attributes, the Report dumps
    /// and a language database that cannot be read.
    /// </summary>
    public class ErrorReporter
    {
        /// <summary>
        /// Writes one line naming the level, the source and the message through
        /// System.Diagnostics.Trace, so a caller sees every report by attaching a listener. The
        /// flags tell the editor program where else to show it; the line is written whatever they
        /// say.
        /// </summary>
        public static void ReportError(string sSource, ErrorLevel elLevel, string sMessage, bool bShowUser, bool bDetail, bool bLog)
        {
            Trace.WriteLine(elLevel + " [" + sSource + "] " + sMessage);
        }
    }
}
