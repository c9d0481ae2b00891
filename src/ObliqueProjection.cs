/*
 * Replaces the camera's projection matrix before each cull with an off-center perspective frustum.
 * With custom set, the left, right, top and bottom near-plane extents are used directly. Otherwise
 * the camera's field of view and aspect are kept, but offset shifts where the view axis falls
 * inside the frustum, and (0.5, 0.5) gives the usual centered view. CopyFrom copies these settings
 * from another instance.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("DorreFen Toolkit/Camera/ObliqueProjection")]
[RequireComponent(typeof(Camera))]
public class ObliqueProjection : MonoBehaviour
{
    public bool custom;
    public float bottom = -0.2f;
    public float left = -0.2f;
    public float right = 0.2f;
    public float top = 0.2f;
    public Vector2 offset = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// Builds the glFrustum-style matrix from near-plane extents, with the view looking down -z and
    /// depth mapped to -1..1. Equal left and right, top and bottom, or near and far divide by zero.
    /// </summary>
    private static Matrix4x4 PerspectiveMatrix(float argLeft, float argTop, float argRight, float argBottom, float argNear, float argFar)
    {
        Matrix4x4 m = new Matrix4x4();

        float w = argRight - argLeft;
        float h = argTop - argBottom;
        float d = argFar - argNear;

        m[0, 0] = 2 * argNear / w;
        m[0, 1] = 0;
        m[0, 2] = (argLeft + argRight) / w;
        m[0, 3] = 0;
        m[1, 0] = 0;
        m[1, 1] = 2 * argNear / h;
        m[1, 2] = (argBottom + argTop) / h;
        m[1, 3] = 0;
        m[2, 0] = 0;
        m[2, 1] = 0;
        m[2, 2] = -(argNear + argFar) / d;
        m[2, 3] = -(2 * argNear * argFar) / d;

        m[3, 0] = 0;
        m[3, 1] = 0;
        m[3, 2] = -1;
        m[3, 3] = 0;

        return m;
    }

    void OnPreCull()
    {
        ApplyProjection();
    }

    public void ApplyProjection()
    {        
        GL.modelview = Matrix4x4.identity;

        if (custom)
        {
            camera.projectionMatrix = PerspectiveMatrix(left, top, right, bottom, camera.nearClipPlane, camera.farClipPlane);
        }
        else
        {
            // Near-plane height from the vertical field of view; e.g. 60 degrees and near 0.3
            // gives 2*tan(30)*0.3, about 0.346.
            float h = 2 * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * camera.nearClipPlane;
            float w = h * camera.aspect;

            // With offset (0.5, 0.5), x is -w/2 and y is -h/2, giving a symmetric frustum;
            // offset.x 0 puts the left edge on the view axis, so everything seen lies to its
            // right.
            float x = -offset.x * w;
            float y = -(1 - offset.y) * h;

            camera.projectionMatrix = PerspectiveMatrix(x, y + h, x + w, y, camera.nearClipPlane, camera.farClipPlane);
        }
    }

    public void CopyFrom(ObliqueProjection argProjection)
    {
        custom = argProjection.custom;
        bottom = argProjection.bottom;
        left = argProjection.left;
        right = argProjection.right;
        top = argProjection.top;
        offset = argProjection.offset;
    }
}
