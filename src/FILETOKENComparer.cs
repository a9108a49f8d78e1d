/*
 * Sorts FileTokens by their Name using string CompareTo, which compares under the current
 * culture's rules.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Odbc;
using WELDEREN;
using System.Collections;



namespace WELDEREN
{
    /// <summary>
    /// THE FILETOKENComparer, for sorting by name
    /// </summary>
    public class FILETOKENComparer : IComparer<FileTokens>
    {
        public int Compare(FileTokens a, FileTokens b)
        {
            return a.Name.CompareTo(b.Name);
        }
    }
}
