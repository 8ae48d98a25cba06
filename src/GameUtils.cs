/*
 * Static helpers for time text, vector offsets and shuffling lists in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameUtils
{
    /// <summary>
    /// 75 gives "01:15".
    /// </summary>
    public static string SecondsToTimeTextWithOutLabels(int seconds)
    {
        // Minutes are not capped at 59, so 3725 seconds gives "62:05".
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// 75 gives "01m 15s".
    /// </summary>
    public static string SecondsToTimeText(int seconds)
    {
        return string.Format("{0:D2}m {1:D2}s", seconds / 60, seconds % 60);
    }

    public static Vector3 Translate(Vector3 position, float x, float y, float z)
    {
        return new Vector3(position.x + x, position.y + y, position.z + z);
    }

    public static void Shuffle<T>(List<T> list, System.Random random)
    {
        // Walks from the end, swapping each slot with a random slot at or below it; lists of zero
        // or one item stay unchanged.
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    public static void Shuffle<T>(List<T> list)
    {
        // The seed comes from Unity's Random, so the order follows Unity's random state.
        Shuffle(list, new System.Random(Random.Range(0, int.MaxValue)));
    }
}
