/*
 * Compares strings in natural order by walking both with separate indexes. A whole run of digits
 * on each side counts as one token, and any other character counts on its own.
 */
using System;
using System.Collections.Generic;

namespace TELTALIA.Utilities
{
    /// <summary>
    /// Orders names as people read them: runs of digits compare by their number, so "Group 2"
    /// comes before "Group 10". Other text compares without regard to case.
    /// </summary>
    public class NaturalSortComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Null sorts before any string, and two nulls are equal, as in an ordinal compare.
            if (x == null || y == null)
            {
                return string.Compare(x, y, StringComparison.Ordinal);
            }
            int i = 0;
            int j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i;
                    int startY = j;
                    while (i < x.Length && char.IsDigit(x[i]))
                    {
                        i++;
                    }
                    while (j < y.Length && char.IsDigit(y[j]))
                    {
                        j++;
                    }
                    // Leading zeros are dropped and the digits are compared as text, so numbers of
                    // any length work without overflow; "007" and "7" tie and the walk goes on.
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    // The longer digit run is the larger number, and equal lengths compare digit
                    // by digit: "2" against "10" has length 1 against 2, so "Group 2" sorts first.
                    int result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = char.ToLowerInvariant(x[i]).CompareTo(char.ToLowerInvariant(y[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            // When everything so far matched, the string with more left over sorts later: "Team"
            // comes before "Team A", and "a07" equals "a7".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
