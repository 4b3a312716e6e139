/*
 * Spawns a stone or a bird hazard, with equal odds, at random intervals drawn from
 * SpawnCooldownRange, and starts each one through FallingDangerScript.Init.
 */
using UnityEngine;

public class EnemySpawnManager : SingletonClass<EnemySpawnManager>
{
    public Vector2 SpawnCooldownRange = new Vector2(1f, 3f);
    [SerializeField] private GameObject _enemyStonePrefab;
    [SerializeField] private GameObject _enemyBirdPrefab;

    private float _spawnCooldown;
    public bool IsSpawningEnabled = true;

    private void Start()
    {
        // The first spawn gets 5 extra seconds, so with the default range of 1 to 3 it comes after
        // 6 to 8 seconds.
        _spawnCooldown = Random.Range(SpawnCooldownRange.x, SpawnCooldownRange.y) + 5f;
    }

    private void Update()
    {
        // Disabling spawning pauses the countdown without resetting it.
        if (!IsSpawningEnabled)
            return;

        _spawnCooldown -= Time.deltaTime;

        if (_spawnCooldown <= 0f)
        {
            SpawnEnemy();
            _spawnCooldown = Random.Range(SpawnCooldownRange.x, SpawnCooldownRange.y);
        }
    }

    void SpawnEnemy()
    {
        var enemy = Instantiate(Random.value < 0.5f ? _enemyStonePrefab : _enemyBirdPrefab);
        enemy.GetComponent<FallingDangerScript>().Init();
    }
}
