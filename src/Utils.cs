/*
 * Shuffles a list in place (Fisher–Yates): from the last index down, each slot swaps with a random
 * index from 0 up to itself.
 */
using System.Collections.Generic;

public static class Utils
{
    public static class List
    {
        public static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
