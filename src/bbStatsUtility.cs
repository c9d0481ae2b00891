/*
 * Keeps fixed-capacity sliding windows of Vector3 or float samples. Each Appended call pushes a
 * value onto the end, drops the oldest values beyond argMaxLength, and reports the window's sum or
 * mean through an out parameter. The averaging overloads wrap the summing ones and divide by the
 * resulting window length.
 */
using UnityEngine;

public class bbStatsUtility
{
    /// <summary>
    /// With a window of one, or argMaxLength below 1, no division happens and the result is
    /// argValue itself.
    /// </summary>
    public static Vector3[] AppendedAverage(out Vector3 argResult, Vector3[] argValues, Vector3 argValue, int argMaxLength)
    {
        Vector3[] appended = AppendedSum(out argResult, argValues, argValue, argMaxLength);

        int length = appended.Length;

        if (length > 1)
        {
            argResult *= (1f / length);
        }

        return appended;
    }

    /// <summary>
    /// Returns the new window and its sum, with argValues taken as the oldest-first history. A null
    /// argValues counts as empty.
    /// </summary>
    public static Vector3[] AppendedSum(out Vector3 argResult, Vector3[] argValues, Vector3 argValue, int argMaxLength)
    {
        argResult = argValue;

        // No capacity: argResult still holds argValue while an empty array is returned.
        if (argMaxLength < 1)
        {
            return new Vector3[0];
        }

        int i;
        int length = (argValues != null) ? (argValues.Length) : (0);

        // When the length differs from the capacity, a new array is allocated, growing by one or
        // trimming down to argMaxLength.
        if (length != argMaxLength)
        {
            int newLength = (length + 1) > argMaxLength ? argMaxLength : (length + 1);
            int minLength = (length >= newLength) ? (newLength) : (length);
            Vector3[] values = new Vector3[newLength];

            // Longer than capacity: only the newest newLength − 1 old values are kept. Example: 5
            // values and capacity 3 give offset 2, copying indices 3 and 4 before the new value.
            if (length > newLength)
            {
                // remove some off the beginning of the array
                int offset = length - newLength;

                for (i = 1; i < minLength; ++i)
                {
                    argResult = argResult + argValues[i + offset];
                    values[i - 1] = argValues[i + offset];
                }
            }
            else
            {
                for (i = 0; i < minLength; ++i)
                {
                    argResult = argResult + argValues[i];
                    values[i] = argValues[i];
                }
            }

            values[newLength - 1] = argValue;

            return values;
        }

        // A full window shifts left in place, dropping argValues[0], so the caller's own array is
        // changed and returned. Example: [1,2,3] with capacity 3 and value 4 becomes [2,3,4] with
        // sum 9, and the average overload gives 3.
        for (i = 1; i < length; ++i)
        {
            argResult = argResult + argValues[i];
            argValues[i - 1] = argValues[i];
        }

        argValues[length - 1] = argValue;
        return argValues;
    }

    /// <summary>
    /// An empty array sums to the zero vector.
    /// </summary>
    public static Vector3 Sum(Vector3[] argValues)
    {
        Vector3 sum;
        sum = new Vector3();

        int length = argValues.Length;
        for (int i = 0; i < length; ++i)
        {
            sum += argValues[i];
        }

        return sum;
    }

    /// <summary>
    /// Float counterpart of the Vector3 average, with the same window and division rules.
    /// </summary>
    public static float[] AppendedAverage(out float argResult, float[] argValues, float argValue, int argMaxLength)
    {
        float[] appended = AppendedSum(out argResult, argValues, argValue, argMaxLength);

        int length = appended.Length;

        if (length > 1)
        {
            argResult *= (1f / length);
        }

        return appended;
    }

    /// <summary>
    /// Float counterpart of the Vector3 sum. It grows or trims into a new array, and shifts in
    /// place only when the window is already full.
    /// </summary>
    public static float[] AppendedSum(out float argResult, float[] argValues, float argValue, int argMaxLength)
    {
        argResult = argValue;

        if (argMaxLength < 1)
        {
            return new float[0];
        }

        int i;
        int length = (argValues != null) ? (argValues.Length) : (0);

        if (length != argMaxLength)
        {
            int newLength = (length + 1) > argMaxLength ? argMaxLength : (length + 1);
            int minLength = (length >= newLength) ? (newLength) : (length);
            float[] values = new float[newLength];

            if (length > newLength)
            {
                // remove some off the beginning of the array
                int offset = length - newLength;

                for (i = 1; i < minLength; ++i)
                {
                    argResult = argResult + argValues[i + offset];
                    values[i - 1] = argValues[i + offset];
                }
            }
            else
            {
                for (i = 0; i < minLength; ++i)
                {
                    argResult = argResult + argValues[i];
                    values[i] = argValues[i];
                }
            }

            values[newLength - 1] = argValue;

            return values;
        }

        for (i = 1; i < length; ++i)
        {
            argResult = argResult + argValues[i];
            argValues[i - 1] = argValues[i];
        }

        argValues[length - 1] = argValue;
        return argValues;
    }

    /// <summary>
    /// An empty array sums to 0.
    /// </summary>
    public static float Sum(float[] argValues)
    {
        float sum = 0f;

        int length = argValues.Length;
        for (int i = 0; i < length; ++i)
        {
            sum += argValues[i];
        }

        return sum;
    }
}
