// A stand-in for the Unity engine: 2D colliders and the overlap test. Trigger contacts are sent by
// the frame loop in Host.cs.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract bool Overlaps(Vector2 center, float radius);

        internal abstract bool Overlaps(Collider2D other);

        internal bool running => enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Overlaps(Vector2 center, float radius)
        {
            return Vector2.Distance(transform.position, center) <= this.radius + radius;
        }

        internal override bool Overlaps(Collider2D other) => other.Overlaps(transform.position, radius);
    }

    public static class Physics2D
    {
        /// <summary>
        /// The first running collider on a layer in the mask that overlaps the circle, else null.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (GameObject go in Host.objects)
            {
                Collider2D collider = go.GetComponent<Collider2D>();
                if (collider != null && collider.running && (layerMask & (1 << go.layer)) != 0 && collider.Overlaps(point, radius))
                    return collider;
            }
            return null;
        }
    }
}
