/*
 * Random helpers built on UnityEngine.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public static class MathUtils
{
    public static bool getProbability(int percent)
    {
        // The int Range excludes 101, giving 1 to 100, so percent 30 is true for 30 values, 0
        // never, 100 always.
        return UnityEngine.Random.Range(1, 101) <= percent;
    }
    public static int GiveMeANumber(int from, int to, int[] exclude)
    {
        // Lists from..to inclusive minus excluded values, then picks one uniformly; if all are
        // excluded, ElementAt throws.
        List<int> range =
             Enumerable.Range(from, (to - from) + 1)
                       .Where(i => !exclude.Contains(i)).ToList();
        int index = UnityEngine.Random.Range(0, range.Count);
        return range.ElementAt(index);
    }
}
