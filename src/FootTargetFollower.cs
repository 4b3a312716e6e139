/*
 * Moves a foot toward a point a fixed offset below the hand target, kept within MaxDistanceFromHip
 * of the hip, and steps only once the foot is more than StepThreshold away.
 */
using UnityEngine;

public class FootTargetFollower : MonoBehaviour
{
    public Transform Hip;
    public Transform HandTarget;

    [Header("Foot Placement")]
    public Vector2 OffsetFromHand = new Vector2(0f, -1.2f);
    public float MaxDistanceFromHip = 1.3f;
    public float FollowSpeed = 6f;

    [Header("Step Feel")]
    public float StepThreshold = 0.35f;

    private void LateUpdate()
    {
        Vector3 idealFootPos =
            HandTarget.position + (Vector3)OffsetFromHand;

        // Нога не может быть слишком далеко от бедра
        Vector2 hipToFoot = idealFootPos - Hip.position;

        if (hipToFoot.magnitude > MaxDistanceFromHip)
        {
            // Example: hip (0,0) and hand (2,0) give ideal (2,-1.2), about 2.33 away, so the foot
            // aims 1.3 from the hip along that line; z becomes 0 here.
            idealFootPos =
                (Vector2)Hip.position +
                hipToFoot.normalized * MaxDistanceFromHip;
        }

        float distanceToIdeal =
            Vector2.Distance(transform.position, idealFootPos);

        if (distanceToIdeal > StepThreshold)
        {
            // Lerp by FollowSpeed times deltaTime closes about 10% of the gap per frame at 6 and
            // 0.016 s, and stops once within the threshold.
            transform.position = Vector3.Lerp(
                transform.position,
                idealFootPos,
                FollowSpeed * Time.deltaTime
            );
        }
    }
}
