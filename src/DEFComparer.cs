/*
 * Orders DEFEntry items by Name using the culture-aware string CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace WELDEREN
{
    public class DEFComparer : IComparer<DEFEntry>
    {
      public int Compare(DEFEntry a, DEFEntry b)
      {
        return a.Name.CompareTo(b.Name);
      }
    }
}
