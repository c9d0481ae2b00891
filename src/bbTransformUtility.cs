/*
 * Applies one HideFlags value to a GameObject and, by recursing through its Transform children, to
 * every descendant.
 */
using UnityEngine;

public class bbTransformUtility
{
    public static void SetHideFlags(GameObject argGameObject, HideFlags argHideFlags)
    {
        argGameObject.hideFlags = argHideFlags;

        foreach (Transform child in argGameObject.transform)
        {
            SetHideFlags(child.gameObject, argHideFlags);
        }
    }
}
