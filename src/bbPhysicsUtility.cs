/*
 * Solves drag-free projectile problems, with gravity as a positive magnitude pulling along -y. It
 * finds launch directions that hit a target offset at a given speed, the elevation of greatest
 * reach, and horizontal range for a given elevation. The int-returning firing methods give -1 when
 * the target has no horizontal offset (Vector3.forward), 1 when the discriminant is at or below
 * float.Epsilon (a 45° direction), and 0 for an exact solution.
 */
using UnityEngine;

public class bbPhysicsUtility
{
    public static int ProjectileFiringVectorHigh(out Vector3 highArc, Vector3 targetOffset, float speed, float gravity)
    {
        float distXZsqr = (targetOffset.x * targetOffset.x) + (targetOffset.z * targetOffset.z);

        if (distXZsqr <= float.Epsilon)
        {
            highArc = Vector3.forward;
            return -1;
        }

        float distXZ = Mathf.Sqrt(distXZsqr);

        // With A = g·d²/(2v²), the tangent t of the elevation solves A·t² − d·t + (A + y) = 0;
        // commonB is A + y and commonC the discriminant.
        float commonA = (gravity * distXZsqr) / (2f * speed * speed);
        float commonB = commonA + targetOffset.y;
        float commonC = distXZsqr - 4f * commonA * commonB;
        float reciprocalDistXZ = 1f / distXZ;

        // The speed reaches the target at most grazingly here, so the 45° direction is returned;
        // it is exact only for a level target, e.g. offset (10,0,0), speed 10, gravity 10 gives C
        // = 0.
        if (commonC <= float.Epsilon)
        {
            highArc.x = targetOffset.x * reciprocalDistXZ;
            highArc.y = 1f;
            highArc.z = targetOffset.z * reciprocalDistXZ;
            highArc.Normalize();
            return 1;
        }

        // A unit horizontal direction with height t tilts to the elevation once normalized.
        highArc.x = targetOffset.x * reciprocalDistXZ;
        // Larger root, the steeper arc. Example: offset (5,0,0), speed 10, gravity 10 gives A =
        // 1.25 and C = 18.75, so t = (5 + 4.33)/2.5 ≈ 3.73, about 75°.
        highArc.y = (distXZ + Mathf.Sqrt(commonC)) / (2f * commonA);
        highArc.z = targetOffset.z * reciprocalDistXZ;
        highArc.Normalize();
        return 0;
    }

    public static int ProjectileFiringVectorLow(out Vector3 lowArc, Vector3 targetOffset, float speed, float gravity)
    {
        float distXZsqr = (targetOffset.x * targetOffset.x) + (targetOffset.z * targetOffset.z);

        if (distXZsqr <= float.Epsilon)
        {
            lowArc = Vector3.forward;
            return -1;
        }

        float distXZ = Mathf.Sqrt(distXZsqr);

        float commonA = (gravity * distXZsqr) / (2f * speed * speed);
        float commonB = commonA + targetOffset.y;
        float commonC = distXZsqr - 4f * commonA * commonB;
        float reciprocalDistXZ = 1f / distXZ;

        if (commonC <= float.Epsilon)
        {
            lowArc.x = targetOffset.x * reciprocalDistXZ;
            lowArc.y = 1f;
            lowArc.z = targetOffset.z * reciprocalDistXZ;
            lowArc.Normalize();
            return 1;
        }

        lowArc.x = targetOffset.x * reciprocalDistXZ;
        // Smaller root, the flatter arc; the example above gives t ≈ 0.27, about 15°.
        lowArc.y = (distXZ - Mathf.Sqrt(commonC)) / (2f * commonA);
        lowArc.z = targetOffset.z * reciprocalDistXZ;
        lowArc.Normalize();
        return 0;
    }

    /// <summary>
    /// Aims at the target horizontally but uses the elevation of greatest reach to its height, so
    /// the horizontal distance sets only the direction. Returns false only for a zero horizontal
    /// offset.
    /// </summary>
    public static bool ProjectileFiringVectorMax(out Vector3 maxArc, Vector3 targetOffset, float speed, float gravity)
    {
        float distXZsqr = (targetOffset.x * targetOffset.x) + (targetOffset.z * targetOffset.z);

        if (distXZsqr <= float.Epsilon)
        {
            maxArc = Vector3.forward;
            return false;
        }

        float offsets = -2f * gravity * targetOffset.y;
        float speedSqr = speed * speed;
        // cos²θ = (v² − 2gy)/(2v² − 2gy), which is 1/2 (45°) for y = 0. The ratio is non-negative
        // only while v² ≥ 2gy.
        float cos = Mathf.Sqrt((offsets + speedSqr) / (offsets + speedSqr + speedSqr));
        float horizontalScale = cos / Mathf.Sqrt(distXZsqr);

        // The horizontal part has length cos and y is sin, so the result is already unit length.
        maxArc.x = targetOffset.x * horizontalScale;
        maxArc.y = Mathf.Sqrt(1f - cos * cos);
        maxArc.z = targetOffset.z * horizontalScale;

        return true;
    }

    /// <summary>
    /// Gives the same two directions as the Low and High methods, sharing one set of terms.
    /// </summary>
    public static int ProjectileFiringVectors(out Vector3 lowArc, out Vector3 highArc, Vector3 targetOffset, float speed, float gravity)
    {
        float distXZsqr = (targetOffset.x * targetOffset.x) + (targetOffset.z * targetOffset.z);

        if (distXZsqr <= float.Epsilon)
        {
            lowArc = highArc = Vector3.forward;
            return -1;
        }

        float distXZ = Mathf.Sqrt(distXZsqr);

        float commonA = (gravity * distXZsqr) / (2f * speed * speed);
        float commonB = commonA + targetOffset.y;
        float commonC = distXZsqr - 4f * commonA * commonB;
        float reciprocalDistXZ = 1f / distXZ;

        if (commonC <= float.Epsilon)
        {
            lowArc.x = targetOffset.x * reciprocalDistXZ;
            lowArc.y = 1f;
            lowArc.z = targetOffset.z * reciprocalDistXZ;
            lowArc.Normalize();

            highArc = lowArc;
            return 1;
        }

        lowArc.x = targetOffset.x * reciprocalDistXZ;
        lowArc.y = 0f;
        lowArc.z = targetOffset.z * reciprocalDistXZ;

        highArc = lowArc;

        commonC = Mathf.Sqrt(commonC);
        // reciprocalDistXZ is reused to hold 1/(2·commonA).
        reciprocalDistXZ = 1f / (2f * commonA);

        lowArc.y = (distXZ - commonC) * reciprocalDistXZ;
        lowArc.Normalize();

        highArc.y = (distXZ + commonC) * reciprocalDistXZ;
        highArc.Normalize();

        return 0;
    }

    /// <summary>
    /// Elevation is in radians. A level target uses v²·sin2θ/g, e.g. speed 10, gravity 10 and π/4
    /// give 10. Otherwise it is horizontal speed times the time until the descending arc reaches
    /// the target height.
    /// </summary>
    public static float ProjectileRange(float argElevationAngle, float targetHeightOffset, float speed, float gravity)
    {
        if (Mathf.Abs(targetHeightOffset) <= float.Epsilon)
        {
            return ((speed * speed) * Mathf.Sin(2f * argElevationAngle)) / gravity;
        }

        float verticalSpeed = speed * Mathf.Sin(argElevationAngle);

        return ((speed * Mathf.Cos(argElevationAngle)) / gravity) * (verticalSpeed + Mathf.Sqrt(verticalSpeed * verticalSpeed - 2f * gravity * targetHeightOffset));
    }

    /// <summary>
    /// Range at the best elevation for the height, from the same cosine as
    /// ProjectileFiringVectorMax; a level target reduces to v²/g.
    /// </summary>
    public static float ProjectileRangeMax(float targetHeightOffset, float speed, float gravity)
    {
        if (Mathf.Abs(targetHeightOffset) <= float.Epsilon)
        {
            return (speed * speed) / gravity;
        }

        float offsets = -2f * gravity * targetHeightOffset;
        float speedSqr = speed * speed;
        float cos = Mathf.Sqrt((offsets + speedSqr) / (offsets + speedSqr + speedSqr));
        float verticalSpeed = speed * Mathf.Sqrt(1 - cos * cos);

        return (speed * cos / gravity) * (verticalSpeed + Mathf.Sqrt(verticalSpeed * verticalSpeed - 2f * gravity * targetHeightOffset));
    }
}
