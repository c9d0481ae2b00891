/*
 * Returns the transform of the first AttachmentPoint on target or its children, inactive ones
 * included, whose name matches exactly, or null.
 */
using UnityEngine;

public class AttachmentPoint : MonoBehaviour
{
    public static Transform Find(GameObject target, string name)
    {
        AttachmentPoint[] points = target.GetComponentsInChildren<AttachmentPoint>(true);

        for(int i = 0; i < points.Length; i++)
        {
            if(points[i].name == name)
            {
                return points[i].transform;
            }
        }

        return null;
    }
}
