/*
 * Scrolls a wrapping mountain scene around a fixed player. MoveElements shifts map sprites,
 * falling dangers, a tiled background, edge masks, checkpoint heights and parallax layers by one
 * delta, and wraps each group inside its own band. Start builds the background grid first, then
 * collects the map sprites. Each move also finds the highest checkpoint below the player, which
 * Update turns into recorded progress and a sound. MoveCheckpointToScreenY reuses MoveElements to
 * scroll a chosen checkpoint to a target height.
 */
using System.Collections.Generic;
using UnityEngine;

public class MountainMapManager : SingletonClass<MountainMapManager>
{
    public float Width = 100f;
    public float Speed = 10f;

    public List<GameObject> MapElements = new List<GameObject>();
    public List<GameObject> MountainEdgeMasks = new List<GameObject>();
    /// <summary>
    /// These hold current world Y values, not fixed level positions, because every move shifts them
    /// along with the scene.
    /// </summary>
    public List<float> CheckpointsHeights = new List<float>();
    public List<GameObject> CheckpointObjects = new List<GameObject>();
    public List<GameObject> LevelParents = new List<GameObject>();
    public List<FallingDangerScript> DangerObjects = new List<FallingDangerScript>();

    [SerializeField]
    private float _backgroundScale = 1f;

    [SerializeField]
	private Vector2Int _backgroundGridSize = new Vector2Int(10, 10);

    [SerializeField]
    private int _backgroundDepth = -10;

    [SerializeField]
    private Sprite _backgroundSprite;

    private List<GameObject> _backgroundTiles = new List<GameObject>();

    [SerializeField]
    private float _backgroundWidth;

    [SerializeField]
    private float _backgroundHeight = 20f;

    private float _backgroundColumnHeight;

    /// <summary>
    /// Set only by MoveElements, and -1 when no checkpoint lies below the threshold.
    /// </summary>
    private int _highestCheckpointUnderPlayerIndex = 0;

    private float _highestCheckpointUnderPlayerHeight = 0f;

    /// <summary>
    /// Only ever raised, and Update compares it with the index of the checkpoint under the player.
    /// </summary>
    private int _highestCheckpointReached = 0;

    /// <summary>
    /// Keeps only sprites whose direct parent is a level parent and replaces the previous list.
    /// Each kept sprite gets a random Z tilt between -15 and 15 degrees.
    /// </summary>
    private void LoadMapElements()
    {
        MapElements = new List<GameObject>();

        foreach (GameObject levelParent in LevelParents)
        {
            SpriteRenderer[] sprites = levelParent.transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in sprites)
            {
                if (sprite.transform.parent != levelParent.transform) continue;

                MapElements.Add(sprite.gameObject);
                float randomRotation = Random.Range(-15f, 15f);
				sprite.transform.localEulerAngles = new Vector3(0, 0, randomRotation);
            }
        }
    }

    private void InitBackground()
    {
        // Two tiles beyond the covering count keep the grid wider than the band, so wrapped tiles
        // leave no gap. For example, Width 100 with a 10-unit sprite at scale 1 gives ceil(10) + 2
        // = 12 columns.
        int amountWide = Mathf.CeilToInt(Width / (_backgroundSprite.bounds.size.x * _backgroundScale)) + 2;
        int amountHigh = Mathf.CeilToInt(_backgroundHeight / (_backgroundSprite.bounds.size.y * _backgroundScale)) + 2;

        for (int x = 0; x < amountWide; x++)
        {
            for (int y = 0; y < amountHigh; y++)
            {
                GameObject tile = new GameObject(string.Format("BackgroundTile_{0}_{1}", x, y));
                tile.transform.parent = this.transform;
                tile.transform.localPosition = new Vector3(x * _backgroundSprite.bounds.size.x * _backgroundScale, y * _backgroundSprite.bounds.size.y * _backgroundScale, 0);
                SpriteRenderer spriteRenderer = tile.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = _backgroundSprite;
                spriteRenderer.color = Color.white * 0.99f;
                spriteRenderer.sortingOrder = _backgroundDepth;
                tile.transform.localScale = Vector3.one * _backgroundScale;
                _backgroundTiles.Add(tile);
                // Tiles render only outside sprite masks.
                spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
            }
        }

        // The wrap distance must equal the full tile row width (and column height) so a tile
        // jumping across lands exactly one row length away with no gap or overlap.
        _backgroundWidth = amountWide * _backgroundSprite.bounds.size.x * _backgroundScale;
        _backgroundColumnHeight = amountHigh * _backgroundSprite.bounds.size.y * _backgroundScale;
		// Tiles are laid out from the local origin in positive X and Y. This zero move applies the
		// wrap rules once to pull them into a band centred on zero, and it also runs the
		// checkpoint search.
		MoveElements(Vector2.zero);
    }

    /// <summary>
    /// Parallax layers get one fifth of the vertical delta. Map elements move on both axes and wrap
    /// only horizontally, within plus or minus half of Width.
    /// </summary>
    public void MoveElements(Vector2 delta)
    {
        Parallax.Instance.MoveParallax(0.2f * delta.y);

        foreach (GameObject element in MapElements)
        {
            element.transform.position += new Vector3(delta.x, delta.y, 0);

            // Wrap around horizontally if out of bounds
            if (element.transform.position.x < -Width / 2f)
            {
                element.transform.position += new Vector3(Width, 0, 0);
            }
            else if (element.transform.position.x > Width / 2f)
            {
                element.transform.position -= new Vector3(Width, 0, 0);
            }
        }

        // Entries that compare equal to null, including destroyed Unity objects, are removed
        // before the move loop. After each removal i steps back so the entry that shifts into its
        // place is not skipped.
        for (int i = 0; i < DangerObjects.Count; i++)
        {
            if (DangerObjects[i] == null)
            {
                DangerObjects.RemoveAt(i);
                i--;
            }
        }

        foreach (FallingDangerScript danger in DangerObjects)
        {
            // Vertical dangers follow only the horizontal scroll, and all others follow only the
            // vertical scroll.
            danger.transform.position += danger.IsVertical ? new Vector3(delta.x, 0, 0) : new Vector3(0, delta.y, 0);
        }

        foreach (GameObject tile in _backgroundTiles)
        {
            tile.transform.position += new Vector3(delta.x, delta.y, 0);

            // Wrap tiles horizontally
            if (tile.transform.position.x < -_backgroundWidth / 2f)
            {
                tile.transform.position += new Vector3(_backgroundWidth, 0, 0);
            }
            else if (tile.transform.position.x > _backgroundWidth / 2f)
            {
                tile.transform.position -= new Vector3(_backgroundWidth, 0, 0);
            }

            // Wrap tiles vertically
            if (tile.transform.position.y < -_backgroundColumnHeight / 2f)
            {
                tile.transform.position += new Vector3(0, _backgroundColumnHeight, 0);
            }
            else if (tile.transform.position.y > _backgroundColumnHeight / 2f)
            {
                tile.transform.position -= new Vector3(0, _backgroundColumnHeight, 0);
            }
        }

        // Masks follow only vertical scroll and wrap within the background band height.
        foreach (GameObject mask in MountainEdgeMasks)
        {
            mask.transform.position += new Vector3(0, delta.y, 0);
            // Wrap masks vertically
            if (mask.transform.position.y < -_backgroundHeight / 2f)
            {
                mask.transform.position += new Vector3(0, _backgroundHeight, 0);
            }
            else if (mask.transform.position.y > _backgroundHeight / 2f)
            {
                mask.transform.position -= new Vector3(0, _backgroundHeight, 0);
            }
        }

        // Move checkpoints and find the highest one below the player
        float highestCheckpointUnderPlayerHeight = -999f;
        int highestCheckpointUnderPlayerIndex = -1;

        for (int i = 0; i < CheckpointsHeights.Count; i++)
        {
            CheckpointsHeights[i] += delta.y;

            // A checkpoint counts as under the player only once it is below Y = -2, and the
            // highest such checkpoint wins. When none qualifies, the height stays -999 and the
            // index stays -1.
            if (CheckpointsHeights[i] < -2 && CheckpointsHeights[i] > highestCheckpointUnderPlayerHeight)
            {
                highestCheckpointUnderPlayerHeight = CheckpointsHeights[i];
                highestCheckpointUnderPlayerIndex = i;
            }
        }

        foreach (GameObject checkpoint in CheckpointObjects)
        {
            checkpoint.transform.position += new Vector3(0, delta.y, 0);
        }

        _highestCheckpointUnderPlayerHeight = highestCheckpointUnderPlayerHeight;
        _highestCheckpointUnderPlayerIndex = highestCheckpointUnderPlayerIndex;
    }

    public float GetCheckpointUnderPlayerHeight()
    {
        return _highestCheckpointUnderPlayerHeight;
    }

    public int GetCheckpointUnderPlayerIndex()
    {
        return _highestCheckpointUnderPlayerIndex;
    }

    /// <summary>
    /// Returns NaN for an out-of-range index, and NaN compares false against any height.
    /// </summary>
    public float GetCheckpointHeightByIndex(int checkpointIndex)
    {
        if (checkpointIndex < 0 || checkpointIndex >= CheckpointsHeights.Count)
        {
            return float.NaN;
        }
        return CheckpointsHeights[checkpointIndex];
    }

    /// <summary>
    /// The target is compared directly with the stored world heights. For example, a checkpoint at
    /// -30 with target -3 gives deltaY 27, so the whole scene and every checkpoint height scroll up
    /// 27 and that checkpoint ends at -3.
    /// </summary>
    public void MoveCheckpointToScreenY(int checkpointIndex, float targetScreenY)
    {
        if (checkpointIndex < 0 || checkpointIndex >= CheckpointsHeights.Count)
        {
            Debug.LogWarning(string.Format("Invalid checkpoint index: {0}", checkpointIndex));
            return;
        }

        // Get current Y position of the checkpoint in world space
        float currentCheckpointY = CheckpointsHeights[checkpointIndex];

        // Calculate the Y delta needed to move the checkpoint to the target screen position
        float deltaY = targetScreenY - currentCheckpointY;

        Debug.Log(string.Format("Respawn checkpoint {0}: checkpointY={1}, targetY={2}, deltaY={3}", checkpointIndex, currentCheckpointY, targetScreenY, deltaY));

        // Move all elements by the delta to align the checkpoint at the target screen position
        MoveElements(new Vector2(0, deltaY));
    }

    private void Start()
    {
        InitBackground();
        LoadMapElements();
    }

    private void Update()
    {
        // Progress is measured by checkpoint index, so a higher index counts as further up. The -1
        // from a search with no match never counts, and falling back to a lower checkpoint does
        // not lower the record.
        if (_highestCheckpointUnderPlayerIndex > _highestCheckpointReached)
        {
            _highestCheckpointReached = _highestCheckpointUnderPlayerIndex;
            Debug.Log(string.Format("Reached new checkpoint: {0}", _highestCheckpointReached));

            // Play checkpoint sound
            AudioManager.Instance.PlaySFX("Checkpoint");
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // The first and last heights are taken as the lowest and highest checkpoints. With an
        // empty list the box spans -10 to 10.
        float lowestCheckpoint = CheckpointsHeights.Count > 0 ? CheckpointsHeights[0] : -10f;
        float highestCheckpoint = CheckpointsHeights.Count > 0 ? CheckpointsHeights[CheckpointsHeights.Count - 1] : 10f;
        Gizmos.DrawWireCube(new Vector3(0, (highestCheckpoint - lowestCheckpoint) / 2 + lowestCheckpoint, 0), new Vector3(Width, highestCheckpoint - lowestCheckpoint, 0.1f));

        // Draw checkpoints
        Gizmos.color = Color.orange;
        foreach (float height in CheckpointsHeights)
        {
            Gizmos.DrawLine(new Vector3(-Width / 2f, height, 0), new Vector3(Width / 2f, height, 0));
        }

        Gizmos.color = Color.blue;
        // This box marks the band, centred on the origin, inside which the edge masks wrap.
        Gizmos.DrawWireCube(new Vector3(0, 0, 0), new Vector3(Width, _backgroundHeight, 0.1f));
    }
}
