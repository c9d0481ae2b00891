/*
 * Builds sampled curves and walks polylines: Catmull-Rom splines through float or Vector3 knots,
 * cubic Bézier splines from groups of four knots, lengths, and distance-based movement along
 * waypoints. Each spline builder allocates segmentCount·stepCount + 1 samples and has the segment
 * methods fill them in place. Segment 0 writes the first sample, and every segment writes its
 * stepCount later samples, so one segment's last sample is the next one's first. Samples are
 * evenly spaced in the curve parameter, not in arc length.
 */
using UnityEngine;

public class bbPolyLineUtility
{
    public static float[] CatmullRomSpline(float[] argKnots, int argStepCount, bool argClosed)
    {
        // Open curves have one segment fewer than knots; closed ones have one per knot, the last
        // joining back to the first. Example: 4 knots and 10 steps give 3 segments and 31 samples
        // open, or 4 segments and 41 samples closed.
        int segmentCount = argKnots.Length - ((argClosed == true) ? (0) : (1));

        // An open curve with one knot, or any curve with none, gives an empty array.
        if (segmentCount < 1)
        {
            return new float[0];
        }

        float[] spline = new float[(segmentCount * argStepCount) + 1];

        for (int i = 0; i < segmentCount; ++i)
        {
            CatmullRomSplineSegment(spline, i * argStepCount, i, argKnots, argStepCount, argClosed);
        }

        return spline;
    }

    public static Vector3[] CatmullRomSpline(Vector3[] argKnots, int argStepCount, bool argClosed)
    {
        int segmentCount = argKnots.Length - (((argClosed == true) ? (0) : (1)));

        if (segmentCount < 1)
        {
            return new Vector3[0];
        }

        Vector3[] spline = new Vector3[(segmentCount * argStepCount) + 1];

        for (int i = 0; i < segmentCount; ++i)
        {
            CatmullRomSplineSegment(spline, i * argStepCount, i, argKnots, argStepCount, argClosed);
        }

        return spline;
    }

    /// <summary>
    /// Writes one segment's samples from argStartIndex into a shared array. Segments past the last
    /// valid one, and empty knot arrays, are ignored.
    /// </summary>
    public static void CatmullRomSplineSegment(float[] argSpline, int argStartIndex, int argSegment, float[] argKnots, int argStepCount, bool argClosed)
    {
        int knotCount = argKnots.Length;

        if (((argClosed == false) && (argSegment >= (knotCount - 1))) ||
            ((argClosed == true) && (argSegment >= knotCount)) || (knotCount <= 0))
        {
            return;
        }

        float current, previous, next, afterNext;

        // Closed curves wrap neighbour indices around the array, so segment 0 takes the last knot
        // as its predecessor.
        if (argClosed == true)
        {
            previous = argKnots[(argSegment > 0) ? (argSegment - 1) : (knotCount - 1)];
            current = argKnots[argSegment];
            next = argKnots[(argSegment + 1) % knotCount];
            afterNext = argKnots[(argSegment + 2) % knotCount];
        }
        else
        {
            // Open curves repeat the end knots as missing neighbours, so the curve still starts at
            // the first knot and ends at the last.
            previous = argKnots[(argSegment > 0) ? (argSegment - 1) : 0];
            current = argKnots[argSegment];
            next = argKnots[((argSegment + 1) >= knotCount) ? (knotCount - 1) : (argSegment + 1)];
            afterNext = argKnots[((argSegment + 2) >= knotCount) ? (knotCount - 1) : (argSegment + 2)];
        }

        // Catmull Rom Spline in a collapsed matrix form as is described here: http://www.cs.cmu.edu/afs/cs.cmu.edu/academic/class/15462-f09/www/lec/lec17.pdf
        float b = 2f * current;
        float c = (-previous + next);
        float d = (2f * previous - 5f * current + 4f * next - afterNext);
        float e = (-previous + 3f * current - 3f * next + afterNext);

        float reciprocalStepCount = 1f / argStepCount;

        // Only segment 0 writes the t = 0 sample. Later segments rely on the previous segment's t
        // = 1 sample, which equals their own start, so all segments must share one array laid out
        // at i·argStepCount.
        if (argSegment == 0)
        {
            argSpline[argStartIndex] = current;
        }

        // Steps run from 1 so t covers 1/n through 1 and the shared start sample is never
        // rewritten.
        for (int i = 1; i <= argStepCount; ++i)
        {
            float factor = i * reciprocalStepCount;
            float factorSqr = factor * factor;
            float factorCb = factorSqr * factor;

            // Evaluates 0.5·(b + c·t + d·t² + e·t³), which equals current at t = 0 and next at t =
            // 1; the coefficients sum to 2·next at t = 1.
            argSpline[argStartIndex + i] = 0.5f * (b + c * factor + d * factorSqr + e * factorCb);
        }
    }

    /// <summary>
    /// Vector3 form of the float overload above; it evaluates the same polynomial separately for x,
    /// y and z.
    /// </summary>
    public static void CatmullRomSplineSegment(Vector3[] argSpline, int argStartIndex, int argSegment, Vector3[] argKnots, int argStepCount, bool argClosed)
    {
        int knotCount = argKnots.Length;

        if (((argClosed == false) && (argSegment >= (knotCount - 1))) ||
            ((argClosed == true) && (argSegment >= knotCount)) || (knotCount <= 0))
        {
            return;
        }

        Vector3 current, previous, next, afterNext;

        if (argClosed == true)
        {
            previous = argKnots[(argSegment > 0) ? (argSegment - 1) : (knotCount - 1)];
            current = argKnots[argSegment];
            next = argKnots[(argSegment + 1) % knotCount];
            afterNext = argKnots[(argSegment + 2) % knotCount];
        }
        else
        {
            previous = argKnots[(argSegment > 0) ? (argSegment - 1) : 0];
            current = argKnots[argSegment];
            next = argKnots[((argSegment + 1) >= knotCount) ? (knotCount - 1) : (argSegment + 1)];
            afterNext = argKnots[((argSegment + 2) >= knotCount) ? (knotCount - 1) : (argSegment + 2)];
        }

        // Catmull Rom Spline in a collapsed matrix form as is described here: http://www.cs.cmu.edu/afs/cs.cmu.edu/academic/class/15462-f09/www/lec/lec17.pdf
        float bx = 2f * current.x;
        float cx = (-previous.x + next.x);
        float dx = (2f * previous.x - 5f * current.x + 4f * next.x - afterNext.x);
        float ex = (-previous.x + 3f * current.x - 3f * next.x + afterNext.x);

        float by = 2f * current.y;
        float cy = (-previous.y + next.y);
        float dy = (2f * previous.y - 5f * current.y + 4f * next.y - afterNext.y);
        float ey = (-previous.y + 3f * current.y - 3f * next.y + afterNext.y);

        float bz = 2f * current.z;
        float cz = (-previous.z + next.z);
        float dz = (2f * previous.z - 5f * current.z + 4f * next.z - afterNext.z);
        float ez = (-previous.z + 3f * current.z - 3f * next.z + afterNext.z);

        float reciprocalStepCount = 1f / argStepCount;

        if (argSegment == 0)
        {
            // The first sample is written only once, as in the float overload.
            argSpline[argStartIndex] = current;
        }

        for (int i = 1; i <= argStepCount; ++i)
        {
            float factor = i * reciprocalStepCount;
            float factorSqr = factor * factor;
            float factorCb = factorSqr * factor;

            argSpline[argStartIndex + i] = new Vector3
            (
                0.5f * (bx + cx * factor + dx * factorSqr + ex * factorCb),
                0.5f * (by + cy * factor + dy * factorSqr + ey * factorCb),
                0.5f * (bz + cz * factor + dz * factorSqr + ez * factorCb)
            );
        }
    }

    /// <summary>
    /// Draws each consecutive pair of points with Debug.DrawLine's default duration; fewer than two
    /// points draws nothing.
    /// </summary>
    public static void DebugDraw(Vector3[] argSpline, Color argColor)
    {
        int count = argSpline.Length;

        for (int i = 1; i < count; ++i)
        {
            Debug.DrawLine(argSpline[i - 1], argSpline[i], argColor);
        }
    }

    /// <summary>
    /// Sums chord lengths between consecutive samples, which never exceeds the length of the curve
    /// they were sampled from.
    /// </summary>
    public static float Length(Vector3[] argSpline)
    {
        float length = 0f;

        int count = argSpline.Length;

        for (int i = 1; i < count; ++i)
        {
            length += Vector3.Distance(argSpline[i - 1], argSpline[i]);
        }

        return length;
    }

    /// <summary>
    /// Returns one distance per leg, one fewer than the points, and passes the total out through
    /// argTotalLength. Fewer than two points give an empty array and a total of 0.
    /// </summary>
    public static float[] Lengths(out float argTotalLength, Vector3[] argSpline)
    {
        argTotalLength = 0f;

        int i;
        int count = argSpline.Length - 1;

        if (count < 1)
        {
            return new float[0];
        }

        float[] lengths = new float[count];

        for (i = 0; i < count; ++i)
        {
            lengths[i] = Vector3.Distance(argSpline[i], argSpline[i + 1]);
            argTotalLength += lengths[i];
        }

        return lengths;
    }

    /// <summary>
    /// Walks argDistance from argStartPosition towards argWaypoints[argStartIndex] and on through
    /// later waypoints. Returns how many waypoints were reached in full; argPosition ends on the
    /// path and argDirection is the unit direction of the last leg walked. Example: start (0,0,0),
    /// waypoints (3,0,0) and (3,4,0), distance 5 reach the first and stop at (3,2,0), returning 1
    /// with direction (0,1,0).
    /// </summary>
    public static int MoveOnPath(out Vector3 argPosition, out Vector3 argDirection, Vector3[] argWaypoints, int argStartIndex, Vector3 argStartPosition, float argDistance)
    {
        int waypointCount = argWaypoints.Length;
        int i = argStartIndex;
        // If the loop never runs, e.g. zero distance or a start index past the end, this 1 leaves
        // argDirection as Vector3.forward.
        float sqrMagnitude = 1f;
        float distance = argDistance;

        argPosition = argStartPosition;
        argDirection = Vector3.forward;

        while ((distance > float.Epsilon) && (i < waypointCount))
        {
            argDirection = argWaypoints[i] - argPosition;
            sqrMagnitude = argDirection.sqrMagnitude;

            // Comparing squared lengths needs no root when the remaining distance ends inside this
            // leg.
            if (sqrMagnitude > distance * distance)
            {
                // Moves the remaining distance along the leg and stops without counting this
                // waypoint.
                argPosition = argPosition + argDirection * (distance / Mathf.Sqrt(sqrMagnitude));
                break;
            }
            else
            {
                // Snaps to the waypoint and spends the leg's length. Running out of waypoints
                // leaves the position on the last one.
                argPosition = argWaypoints[i];
                distance -= Mathf.Sqrt(sqrMagnitude);
            }
            i += 1; // for loop increment
        }

        // Normalizes the last leg direction; a leg of zero length leaves it zero.
        if (sqrMagnitude > 0f)
        {
            argDirection = argDirection * (1f / Mathf.Sqrt(sqrMagnitude));
        }

        return i - argStartIndex;
    }

    /// <summary>
    /// Reads knots in separate groups of four: start point, two control points, end point. Integer
    /// division drops any knots past the last full group when counting segments.
    /// </summary>
    public static Vector3[] BezierSpline(Vector3[] knots, int stepCount, bool closed)
    {
        int segmentCount = knots.Length / 4;

        if (segmentCount < 1)
        {
            return new Vector3[0];
        }

        Vector3[] spline = new Vector3[(segmentCount * stepCount) + 1];

        for (int i = 0; i < segmentCount; ++i)
        {
            BezierSplineSegment(spline, i * stepCount, i, knots, stepCount, closed);
        }

        return spline;
    }

    public static void BezierSplineSegment(Vector3[] spline, int startIndex, int segment, Vector3[] knots, int stepCount, bool closed)
    {
        int knotCount = knots.Length;

        // Knot arrays whose length isn't a multiple of four are logged and left unwritten.
        if ((knots.Length % 4) != 0)
        {
            Debug.Log(string.Format("Bezier knot count must be divisible by 4, got {0}", knots.Length));
            return;
        }
        if ((knots.Length / 4) <= segment)
        {
            Debug.Log(string.Format("Segment out of range, max {0} got {1}", (knots.Length / 4), segment));
            return;
        }

        Vector3 startPoint, firstControl, secondControl, endPoint;

        if (closed == true)
        {
            startPoint = knots[segment * 4];
            firstControl = knots[(segment * 4 + 1) % knotCount];
            secondControl = knots[(segment * 4 + 2) % knotCount];
            endPoint = knots[(segment * 4 + 3) % knotCount];
        }
        else
        {
            startPoint = knots[segment * 4];
            firstControl = knots[segment * 4 + 1];
            secondControl = knots[segment * 4 + 2];
            endPoint = knots[segment * 4 + 3];
        }

        // Power-basis coefficients of the cubic Bézier give P(t) = a·t³ + b·t² + c·t + P0, which
        // is P0 at t = 0 and a + b + c + P0 = P3 at t = 1.
        float cx = 3 * (firstControl.x - startPoint.x);
        float bx = 3 * (secondControl.x - firstControl.x) - cx;
        float ax = endPoint.x - startPoint.x - cx - bx;

        float cy = 3 * (firstControl.y - startPoint.y);
        float by = 3 * (secondControl.y - firstControl.y) - cy;
        float ay = endPoint.y - startPoint.y - cy - by;

        float cz = 3 * (firstControl.z - startPoint.z);
        float bz = 3 * (secondControl.z - firstControl.z) - cz;
        float az = endPoint.z - startPoint.z - cz - bz;

        float reciprocalStepCount = 1f / stepCount;

        // Later segments never write their own start sample, which keeps the previous group's end
        // point. The samples join only where each group's start knot repeats the previous group's
        // end knot.
        if (segment == 0)
        {
            spline[startIndex] = startPoint;
        }

        for (int i = 1; i <= stepCount; ++i)
        {
            float factor = i * reciprocalStepCount;
            float factorSqr = factor * factor;
            float factorCb = factorSqr * factor;

            spline[startIndex + i] = new Vector3
            (
                ax * factorCb + bx * factorSqr + cx * factor + startPoint.x,
                ay * factorCb + by * factorSqr + cy * factor + startPoint.y,
                az * factorCb + bz * factorSqr + cz * factor + startPoint.z
            );
        }
    }
}
