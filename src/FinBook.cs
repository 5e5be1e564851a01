/*
 * Declares two program-wide static hashtables and enumerations for view modes and reporting
 * periods.
 */
using System.Windows.Forms;
using System.Collections;
using FinBook.Report;

internal class SharedTables
{
    /// <summary>
    /// Both tables stay null until some caller assigns them.
    /// </summary>
    static internal System.Collections.Hashtable PrimaryTable;
    static internal System.Collections.Hashtable SecondaryTable;
}
namespace FinBook 
{
    public enum ViewMode
    {
        Account = 0,
        SecurityList,
        Position,
        Gain,
    }
    public enum Period
    {
        /// <summary>
        /// Later members count up from zero, so Custom is 9.
        /// </summary>
        All = 0,
        ThisMonth,
        LastMonth,
        ThisYear,
        LastYear,
        Last30Days,
        Last3Months,
        Last6Months,
        Last12Months,
        Custom
    }
}
