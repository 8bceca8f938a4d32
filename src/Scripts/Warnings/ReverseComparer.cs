/*
 * Sorts items in descending order by negating their own CompareTo result.
 */
using System;
using System.Collections.Generic;

public class ReverseComparer<T> : IComparer<T> where T:IComparable
{
    public int Compare(T object1, T object2)
    {
        return -object1.CompareTo(object2);
    }
}
