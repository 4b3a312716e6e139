/*
 * Puts the hand sprite on HandTarget and turns it along the elbow-to-hand direction after other
 * updates.
 */
using UnityEngine;

public class HandVisualRotator : MonoBehaviour
{
    public Transform Elbow;
    public Transform HandTarget;

    [Header("Rotation")]
    public float AngleOffset = 0f;
    public bool FlipX = false;

    private void LateUpdate()
    {
        Vector2 direction = HandTarget.position - Elbow.position;

        // Skips frames where the points are under about 0.03 apart, keeping the last rotation.
        if (direction.sqrMagnitude < 0.001f)
            return;

        float angle =
            Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        transform.position = HandTarget.position;

        transform.rotation = Quaternion.Euler(
            0f,
            0f,
            angle + AngleOffset
        );

        // Если рука отражена некорректно
        Vector3 localScale = transform.localScale;
        // Forces the sign of the y scale rather than toggling it, so repeated frames keep the same
        // mirroring.
        localScale.y = FlipX
            ? -Mathf.Abs(localScale.y)
            : Mathf.Abs(localScale.y);

        transform.localScale = localScale;
    }
}
