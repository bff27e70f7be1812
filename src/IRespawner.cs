/// <summary>
/// Spawns and despawns the enemies of a level.
/// </summary>
public interface IRespawner
{
    void Init();

    void StartSpawn();

    void StopSpawn();

    void SetFastSpawn();

    void SetSlowSpawn();

    void ArenaOn();

    void ArenaOff();

    bool Mob { get; set; }

    /// <summary>
    /// Spawns at point an enemy from the first pool whose name contains keyword, e.g. "Police".
    /// </summary>
    void Spawn(SpawnPoint point, string keyword);

    void Spawn(SpawnPoint point);

    void SpawnRemove(SpawnPoint point);

    void MobQueueAdd(SpawnPoint point);

    void MobQueueRemove(SpawnPoint point);

    void SpawnMob();

    void SpawnMob(SpawnPoint point);

    void Despawn(AI_Agent_Enemy enemy);

    void DespawnAll();
}
