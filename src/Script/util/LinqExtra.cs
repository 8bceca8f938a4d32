/*
 * Pairs two sequences element by element through func and stops at the end of the shorter one;
 * because this is an iterator, null arguments are only checked when enumeration begins.
 */
using System;
using System.Collections.Generic;

internal static class LinqExtra
{
	public static IEnumerable<T> Zip<A, B, T>
		(this IEnumerable<A> seqA, IEnumerable<B> seqB, Func<A, B, T> func)
	{
		if (seqA == null) 
		{
			throw new ArgumentNullException("seqA");
		}

		if (seqB == null) 
		{
			throw new ArgumentNullException("seqB");
		}

		using (var iteratorA = seqA.GetEnumerator()) 
		using (var iteratorB = seqB.GetEnumerator())
		while (iteratorA.MoveNext() && iteratorB.MoveNext()) 
		{
			yield return func(iteratorA.Current, iteratorB.Current);
		}
	}
}
