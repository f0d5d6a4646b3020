using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Other
{
    public static class ShuffleExtension
    {
        /// <summary>
        /// Puts the list in a random order in place (Fisher-Yates, with UnityEngine.Random).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
