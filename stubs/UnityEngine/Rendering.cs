// A stand-in for the Unity engine: sprites, gizmos and the camera. Nothing is drawn; the host's
// `screen` command lists what would be.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }

        /// <summary>
        /// The size in world units is the rect's size over pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { bounds = new Bounds { size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f) } };
        }
    }

    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask,
        VisibleOutsideMask
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
        public SpriteMaskInteraction maskInteraction;
    }

    public static class Gizmos
    {
        internal static readonly List<string> drawn = new List<string>();

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add($"line {from} to {to}, colour {Host.Format(color)}");

        public static void DrawWireCube(Vector3 center, Vector3 size) => drawn.Add($"wire cube at {center} size {size}, colour {Host.Format(color)}");
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The active camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.objects)
                {
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() != null)
                        return go.GetComponent<Camera>();
                }
                return null;
            }
        }

        /// <summary>
        /// An orthographic camera on a screen of Host.ScreenWidth by Host.ScreenHeight pixels,
        /// origin bottom left.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Host.ScreenHeight;
            Vector3 camera = transform.position;
            return new Vector3(
                camera.x + (position.x - Host.ScreenWidth / 2f) * unitsPerPixel,
                camera.y + (position.y - Host.ScreenHeight / 2f) * unitsPerPixel,
                camera.z + position.z);
        }
    }
}
