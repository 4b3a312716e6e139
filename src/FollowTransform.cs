/*
 * Snaps this object onto Target's position in LateUpdate, after other updates.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
    public Transform Target;

    private void LateUpdate()
    {
        if (Target != null)
            transform.position = Target.position;
    }
}
