/*
 * Places an elbow between Shoulder and HandTarget each frame by intersecting circles of upper-arm
 * and forearm length.
 */
using UnityEngine;

public class SimpleElbowIK : MonoBehaviour
{
    public Transform Shoulder;
    public Transform HandTarget;

    public bool BendLeft = true;

    public float UpperArmLength = 0.75f;
    public float ForearmLength = 0.75f;

    private void LateUpdate()
    {
        Vector2 shoulder = Shoulder.position;

        Vector2 toTarget =
            (Vector2)HandTarget.position - shoulder;

        // Capped just under full extension so the triangle always closes.
        float targetDistance =
            Mathf.Min(
                toTarget.magnitude,
                UpperArmLength + ForearmLength - 0.001f
            );

        Vector2 direction =
            toTarget.normalized;

        // a is the distance along the shoulder-to-hand line to the point beside the elbow, h the
        // elbow's sideways offset: lengths 0.75 and 0.75 at distance 1.2 give a = 0.6 and h =
        // 0.45.
        float a =
            (
                UpperArmLength * UpperArmLength
                - ForearmLength * ForearmLength
                + targetDistance * targetDistance
            )
            /
            (2f * targetDistance);

        float h =
            Mathf.Sqrt(
                Mathf.Max(
                    0f,
                    UpperArmLength * UpperArmLength - a * a
                )
            );

        // Perpendicular turned counter-clockwise from direction; BendLeft false puts the elbow on
        // the other side.
        Vector2 sideDirection =
            new Vector2(-direction.y, direction.x);

        if (!BendLeft)
            sideDirection *= -1f;

        Vector2 elbow =
            shoulder
            + direction * a
            + sideDirection * h;

        transform.position = elbow;
    }
}
