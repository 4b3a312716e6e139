/*
 * Drives one hazard. Init starts Logic, which places the hazard near the player's StaminaSystem
 * and shows a warning. After the warning, Logic swaps in the real sprite and lets Update move the
 * hazard down or left, until a timeout or a hit destroys it. A trigger contact with the Player tag
 * is absorbed by an active helmet, or else costs a share of common stamina. _damaged stops one
 * hazard from hitting twice.
 */
using System.Collections;
using UnityEngine;

public class FallingDangerScript : MonoBehaviour
{
    [Header("settings")]
    public float FallingSpeed = 5f;
    public float WarningPeriod = 1f;
    public float SpawnDistance = 10f;
    public float DieInSeconds = 5f;
    public float SpawnOffsetMax = 2f;
    public bool IsVertical = false;
    public AnimationCurve SpawnOffsetProb;
    public float CommonStaminaDamagePercent = 0.3f;

    [Header("references")]
    public Sprite sprite;
    public GameObject WarningEffectPrefab;
    
    private bool _moving = false;
    private bool _damaged = false;

    private void Update()
    {
        if (_moving)
        {
            if(IsVertical)
                transform.position += Vector3.down * FallingSpeed * Time.deltaTime;
            else
                transform.position += Vector3.left * FallingSpeed * Time.deltaTime;
        }
        
    }

    public void Init()
    {
        StartCoroutine(Logic());
    }

    public IEnumerator Logic()
    {
        MountainMapManager.Instance.DangerObjects.Add(this);
        // The curve maps a random value from 0 to 1 to a fraction of SpawnOffsetMax; a curve value
        // of 0.5 with the default maximum of 2 gives an offset of 1.
        var offset = SpawnOffsetProb.Evaluate(Random.value)*SpawnOffsetMax;
        var spawnPos = StaminaSystem.Instance.transform.position;
        // Vertical hazards start SpawnDistance above the player and are offset sideways;
        // horizontal ones start SpawnDistance to the right and are offset up or down.
        if (IsVertical)
        {
            spawnPos.x += offset;
            spawnPos.y += SpawnDistance;
        }
        else
        {
            spawnPos.x += SpawnDistance;
            spawnPos.y += offset;
        }
            
        transform.position = spawnPos;

        var warningEffect = Instantiate(WarningEffectPrefab, transform.position, Quaternion.identity);
        // Parenting makes the warning follow this object and be destroyed along with it.
        warningEffect.transform.parent = transform;
        AudioManager.Instance.PlaySFX("Danger");
        yield return new WaitForSeconds(WarningPeriod);

        Destroy(warningEffect);
        GetComponent<SpriteRenderer>().sprite = sprite;
        _moving = true;
        AudioManager.Instance.PlaySFX(IsVertical ? "FallStone" : "Bird");
        yield return new WaitForSeconds(DieInSeconds);
        Destroy(gameObject);
    }
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log($"Falling danger collided with {collision.gameObject.name}");
        // Destroy takes effect only at the end of the frame, so a second trigger contact in the
        // same frame is stopped here.
        if (_damaged) return;
        if (!collision.gameObject.CompareTag("Player")) return;

        var statusEffects = collision.GetComponentInParent<PlayerStatusEffects>();
        if (statusEffects != null && statusEffects.TryConsumeHelmet())
        {
            Debug.Log("Helmet absorbed hazard hit.");
            var itemController = collision.GetComponentInParent<PlayerItemController>();
            if (itemController != null)
            {
                itemController.OnHelmetConsumed();
            }
            _damaged = true;
            Destroy(gameObject);
            return;
        }

        var stamina = collision.GetComponentInParent<StaminaSystem>();
        if (stamina != null)
        {
            stamina.DamageCommonPercent(CommonStaminaDamagePercent);
            Debug.Log("Player hit by falling danger!");
            AudioManager.Instance.PlaySFX("Hit");
        }
        else
        {
            Debug.LogWarning("Player hit, but no StaminaSystem found.");
        }

        _damaged = true;
        Destroy(gameObject);
    }
}
