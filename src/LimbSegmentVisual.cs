/*
 * Stretches a limb sprite between two points each frame: centred between them, rotated along them
 * and scaled in x to their distance.
 */
using UnityEngine;

public class LimbSegmentVisual : MonoBehaviour
{
    public Transform startPoint;
    public Transform endPoint;

    [Header("Sprite Settings")]
    public float nativeLength = 1f;
    public float widthScale = 1f;
    public float overlap = 0.12f;

    [Header("Rotation")]
    public float angleOffset = 0f;
    public float MaxVisualLength = 0.85f;
    private void LateUpdate()
    {
        Vector3 start = startPoint.position;
        Vector3 end = endPoint.position;

        Vector3 direction = end - start;
        float distance = direction.magnitude;

        // Coincident points keep the previous pose.
        if (distance <= 0.001f)
            return;

        // Позиция сегмента посередине шарнира
        transform.position = (start + end) * 0.5f;

        // Угол
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, 0f, angle + angleOffset);

        // Чуть-чуть удлиняем спрайт, чтобы сгиб не переламывал руку
        float visualLength =
            Mathf.Min(distance + overlap, MaxVisualLength);

        // Example: distance 0.6 plus overlap 0.12 gives 0.72; distance 0.8 would give 0.92, capped
        // at 0.85. The division assumes the sprite is nativeLength long at scale 1.
        float scaleX = visualLength / nativeLength;
        transform.localScale = new Vector3(scaleX, widthScale, 1f);
    }
}
