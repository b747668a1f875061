using UnityEngine;

/// <summary>
/// Helpers for weighted index selection and prefix sums over int arrays.
/// </summary>
public static class MathUtil
{
    /// <summary>
    /// 传入一组数据按照提供的pc_s值获取随机数
    /// </summary>
    /// <param name="originArray"></param>
    /// <param name="capbilitys"></param>
    /// <returns></returns>
    public static int GetRandom(this int[] originArray, params int[] capbilitys)
    {
        float sum = 0;
        foreach (var capbility in capbilitys)
        {
            sum += capbility;
        }
        // Picks a point in [0, sum]. The loop below returns the first index whose running total
        // exceeds it.
        var value = Random.Range(0f, sum);

        var random = 0;
        //计算落到哪个区域
        for (int i = 0; i < capbilitys.Length; i++)
        {
            float pSum = 0;
            for (int j = 0; j <= i; j++)
            {
                pSum += capbilitys[j];
            }
            // Example: weights 1 and 3 give a sum of 4. A value of 2.5 fails at i = 0 (total 1)
            // and matches at i = 1 (total 4), returning 1.
            if (value < pSum)
            {
                random = i;
                break;
            }
        }
        return random;
    }
    /// <summary>
    /// 将index之前的数据相加
    /// </summary>
    /// <param name="array"></param>
    /// <returns></returns>
    public static int GetBefore(this int[] array, int index)
    {
        // Sums the elements before index, for example [2, 5, 7] with index 2 gives 7. Index 0
        // gives 0.
        int result = 0;
        for (int i = 0; i < index; i++)
        {
            result += array[i];
        }
        return result;
    }
}
