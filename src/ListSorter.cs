/*
 * Orders ListEntry objects ascending by SortName for non-generic sorts, placing nulls after every
 * other entry.
 */
using System;
using System.Collections;

namespace WELDEREN {
	
	public class ListSorter : IComparer {
		
		int IComparer.Compare(object x, object y) {
        	if (x == null) return y == null ? 0 : 1;
        	if (y == null) return -1;
 
        	ListEntry U = (ListEntry)y;
        	ListEntry T = (ListEntry)x;
 
        	// Comparing y to x, then inverting the sign, yields ascending order.
        	int r=U.SortName.CompareTo(T.SortName);
        	
        	if (r > 0) return -1;
        	if (r < 0) return 1;
        	return 0;
    	}
		
	}
	
}
