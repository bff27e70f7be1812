/*
 * Drives enemy spawning and despawning with two coroutines that StartSpawn starts and StopSpawn
 * halts. The spawn daemon cycles a queue of spawn points and borrows an enemy from a pool when the
 * head point is allowed, visible from the player by raycast and far enough away; it also counts
 * down a timer that launches a horde at the newest queued mob point. The despawn daemon takes one
 * queued agent per frame and returns it to its pool only when its NewAI unit is in a calm state.
 * Borrowing and releasing update _currentActive, which caps live enemies at 15 or 8 depending on
 * the graphics setting.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Smooth.Pools;

public class RespawnManagerMain : Singleton<RespawnManagerMain>, IRespawner
{
    const string D = "RespawnManager ";

    const float MinRange = 15f; // Minimum range between spawnpoint and player

    const int NormalEnemiesLimit = 15;
    const int LowEnemiesLimit = 8;

    const float LongSpawnDelay = 6f;
    const float ShortSpawnDelay = 0.3f;

    /// <summary>
    /// Seconds between horde attempts: the spawn daemon subtracts frame time from _mobInterval, and
    /// once it falls below zero TrySpawnRegularMob tries a horde.
    /// </summary>
    const float MobTimer = 120f;

    /// <summary>
    /// Used as the horde size, so SpawnMob(point, mobSize) attempts 10 spawns, one per frame,
    /// unless the cap stops it early.
    /// </summary>
    const int ArenaDelay = 10;

    /// <summary>
    /// Agents waiting for the despawn daemon, handled oldest first at one per frame; duplicates are
    /// not filtered, so an agent queued twice is checked twice.
    /// </summary>
    List<AI_Agent_Enemy> _despawnQueue = new List<AI_Agent_Enemy>();

    #region Despawn
    public void Despawn(AI_Agent_Enemy aiagent)
    {
        _despawnQueue.Add(aiagent);
    }

    public void Despawn(AI_Agent_Enemy[] aiagents)
    {
        _despawnQueue.AddRange(aiagents);
    }

    /// <summary>
    /// Finds every active AI_Agent_Enemy in the scene and releases each to its pool without the
    /// state check the daemon applies, then drops all pending despawn requests.
    /// </summary>
    public void DespawnAll()
    {
        AI_Agent_Enemy[] aiagents = FindObjectsOfType<AI_Agent_Enemy>();

        for (int i = 0; i < aiagents.Length; i++)
        {
            PutBack(aiagents[i].gameObject, aiagents[i].pool);
        }

        _despawnQueue.Clear();
    }

    /// <summary>
    /// Scratch field the despawn daemon reuses each frame to hold the state of the head agent's
    /// unit.
    /// </summary>
    NewAI.AIUnitState _state;

    bool _despawnDaemonRunning;
    Coroutine _despawnDaemonHandler;

    /// <summary>
    /// Runs until StopSpawn stops it; each pass waits one frame and then handles at most the queue
    /// head.
    /// </summary>
    IEnumerator DespawnDaemon()
    {
        _despawnDaemonRunning = true;

        while (true) // Main despawn daemon
        {
            yield return null;

            // If has any AIUnit
            if (_despawnQueue.Count > 0)
            {
                // Looks up the head agent's unit in NewAI.AIUnits by its NewAIid.
                _state = Singleton<NewAI>.GetInstance().AIUnits[_despawnQueue[0].NewAIid].State;

                // Only these listed states release the agent; for any other state the request is
                // still removed below without a release, so the agent stays active unless it is
                // queued again.
                switch (_state)
                {
                    case NewAI.AIUnitState.None:
                    case NewAI.AIUnitState.Idle:
                    case NewAI.AIUnitState.Walk:
                    case NewAI.AIUnitState.Eat:
                    case NewAI.AIUnitState.Dead:

                        _despawnQueue[0].point = null;
                        PutBack(_despawnQueue[0].gameObject, _despawnQueue[0].pool);
                        break;
                }

                // Removed whether or not it was released, so a busy agent leaves the queue after a
                // single check.
                _despawnQueue.RemoveAt(0);
            }

        }
    }
    #endregion

    /// <summary>
    /// Evaluated once when the component is created, so a later change to the graphics setting
    /// leaves the cap as it was; with isLimitSkinnedMeshes true, at most 8 enemies are active.
    /// </summary>
    int _maxActiveEnemies = Singleton<GraphicsOptimizer>.GetInstance().isLimitSkinnedMeshes ? LowEnemiesLimit : NormalEnemiesLimit;

    /// <summary>
    /// Cached so the coroutine yields reuse the same WaitForSeconds objects instead of allocating
    /// new ones each time.
    /// </summary>
    YieldInstruction _longDelay = new WaitForSeconds(LongSpawnDelay);

    YieldInstruction _shortDelay = new WaitForSeconds(ShortSpawnDelay);

    /// <summary>
    /// The wait after a successful spawn in arena mode, chosen by SetFastSpawn or SetSlowSpawn;
    /// before either is called it is null, and yielding null waits a single frame.
    /// </summary>
    YieldInstruction _delay;

    int _currentActive;

    bool _arenamode=false;

    public bool ArenaMode
    {
        get
        {
            return _arenamode;
        }
    }

    /// <summary>
    /// True from the start of the spawn coroutine until StopSpawn clears it.
    /// </summary>
    public bool IsSpawn
    {
        get
        {
            return _spawnDaemonRunning;
        }
    }

    public void SetFastSpawn()
    {
        _delay = _shortDelay;
    }

    public void SetSlowSpawn()
    {
        _delay = _longDelay;
    }

    /// <summary>
    /// Needs an object tagged Player in the scene, since the transform is read straight from the
    /// search result; then calls ForcePrewarm on each enemy pool before logging.
    /// </summary>
    public virtual void Init()
    {
        Player = GameObject.FindGameObjectWithTag("Player").transform;
        for (int i = 0; i < Pools.Enemies.EnemyPools.Length; i++)
        {
            Pools.Enemies.EnemyPools[i].ForcePrewarm();
        }
        Singleton<Dispather>.GetInstance().Logger.WriteLog(D, "Initialization done");
    }

    /// <summary>
    /// Starts whichever daemon is not yet running; when the component is inactive or disabled
    /// neither starts, because StartCoroutine needs an active behaviour.
    /// </summary>
    public void StartSpawn()
    {
        if (_spawnDaemonRunning && _despawnDaemonRunning)
        {
            return;
        }

        if (!_spawnDaemonRunning && isActiveAndEnabled)
        {
            _spawnDaemonHandler = StartCoroutine(SpawnDaemon());
        }

        if (!_despawnDaemonRunning && isActiveAndEnabled)
        {
            _despawnDaemonHandler = StartCoroutine(DespawnDaemon());
        }
    }

    /// <summary>
    /// Both queues are cleared even when the daemons were not running, so a later StartSpawn begins
    /// with nothing pending; enemies already spawned stay active.
    /// </summary>
    public void StopSpawn()
    {
        if (_spawnDaemonRunning)
        {
            _spawnDaemonRunning = false;
            StopCoroutine(_spawnDaemonHandler);
        }

        if (_despawnDaemonRunning)
        {
            _despawnDaemonRunning = false;
            StopCoroutine(_despawnDaemonHandler);
        }

        _spawnQueue.Clear();
        _despawnQueue.Clear();
    }

    /// <summary>
    /// Arena mode lifts per-point spawn limits, stops the spawned counters from rising, pauses
    /// timed hordes, adds the _delay wait after each spawn and, on non-arena levels, raises the
    /// minimum spawn distance.
    /// </summary>
    public void ArenaOn()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(D, "Arena On");
        Singleton<NewAI>.GetInstance().Arena();
        _arenamode = true;
    }

    public void ArenaOff()
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(D, "Arena Off");
        _arenamode = false;
    }

    #region Mobpoints

    /// <summary>
    /// Turning it off stops the timed hordes in TrySpawnRegularMob; direct SpawnMob calls still
    /// start hordes.
    /// </summary>
    public bool Mob
    {
        get
        {
            return _mob;
        }
        set
        {
            _mob = value;
        }
    }

    bool _mob = true;

    /// <summary>
    /// Starts high and is set to MobTimer when the spawn daemon starts, so the first timed horde
    /// attempt comes about 120 seconds in.
    /// </summary>
    float _mobInterval = 999f;

    SpawnPoint _mobSpawnPoint;

    AudioClip _mobClip;

    List<AudioMixerGroup> _mixers = new List<AudioMixerGroup>();

    List<SpawnPoint> _mobQueue = new List<SpawnPoint>();

    /// <summary>
    /// Trims the oldest point before adding, keeping the queue short.
    /// </summary>
    public void MobQueueAdd(SpawnPoint point)
    {
        MobQueueLimit();
        _mobQueue.Add(point);
    }

    public void MobQueueAdd(SpawnPoint[] points)
    {
        for (int i = 0; i < points.Length; i++)
        {
            MobQueueLimit();
            _mobQueue.Add(points[i]);
        }
    }

    /// <summary>
    /// Drops one oldest point only when more than five are held, so after an add the queue holds at
    /// most six: 6 trims to 5, then the add makes 6 again.
    /// </summary>
    void MobQueueLimit()
    {
        if (_mobQueue.Count > 5)
        {
            _mobQueue.RemoveAt(0);
        }
    }

    public void MobQueueRemove(SpawnPoint point)
    {
        _mobQueue.Remove(point);
    }

    /// <summary>
    /// Called every frame by the spawn daemon; does nothing while Mob is off, in arena mode, or
    /// until _mobInterval falls below zero.
    /// </summary>
    void TrySpawnRegularMob()
    {
        if (Mob)
        {
            if (_arenamode)
            {
                return;
            }

            if (_mobInterval < 0f)
            {
                if (_mobQueue.Count <= 0)
                {
                    _mobInterval = MobTimer;
                    return;
                }

                // The newest queued point is tried first.
                _mobSpawnPoint = _mobQueue[_mobQueue.Count - 1];

                // Drops disallowed points from the newest end but always keeps the last one; when
                // that one is disallowed too, no horde spawns and the timer starts again.
                while(!_mobSpawnPoint.allowed && _mobQueue.Count > 1)
                {
                        _mobQueue.RemoveAt(_mobQueue.Count - 1);

                        _mobSpawnPoint = _mobQueue[_mobQueue.Count - 1];
                }

                if (_mobQueue.Count <= 0 || !_mobSpawnPoint.allowed)
                {
                    _mobInterval = MobTimer;
                    return;
                }

                // Snaps the player's position to the navmesh within 5 units so the path test
                // starts on walkable ground.
                NavMesh.SamplePosition(Player.position, out _playerNavmeshHit, 5f, -1);

                // A horde needs CheckPoint's line of sight and a navmesh path to the player. On
                // failure the point is dropped without resetting the timer, so the next frame
                // tries the next newest point; on success SpawnMobIE resets the timer when the
                // horde ends.
                if (CheckPoint(_mobSpawnPoint) && Utils.HasNavMeshPath(_playerNavmeshHit.position, _mobSpawnPoint.transform.position))
                {
                    SpawnMob(_mobSpawnPoint);

                    return;
                }
                else
                {
                        _mobQueue.RemoveAt(_mobQueue.Count - 1);

                        return;
                }
            }
        }
    }

    /// <summary>
    /// Scans from the oldest queued point and starts a horde at the first non-null point that
    /// passes CheckPoint and has a navmesh path to the player; at most one horde starts, and no
    /// point is removed.
    /// </summary>
    public void SpawnMob()
    {
        if (_mobQueue.Count > 0)
        {
            for (int i = 0; i < _mobQueue.Count; i++)
            {
                if (_mobQueue[i] == null)
                {
                    continue;
                }

                NavMesh.SamplePosition(_mobQueue[i].transform.position, out _mobPointNavmeshHit, 2f, -1);
                NavMesh.SamplePosition(Player.position, out _mobPlayerNavmeshHit, 2f, -1);

                if (_mobQueue[i] != null && CheckPoint(_mobQueue[i]) && Utils.HasNavMeshPath(_mobPointNavmeshHit.position, _mobPlayerNavmeshHit.position))
                {
                    if (isActiveAndEnabled)
                    {
                        StartCoroutine(SpawnMobIE(_mobQueue[i]));
                    }

                    return;
                }
            }                         
        }
    }

    public void SpawnMob(SpawnPoint point)
    {
        if (isActiveAndEnabled)
        {
            StartCoroutine(SpawnMobIE(point));
        }
    }

    /// <summary>
    /// Turns arena mode on for the horde's duration when it was off, so point limits are ignored
    /// and timed hordes pause, then turns it off again; if it was already on, it stays on.
    /// </summary>
    IEnumerator SpawnMobIE(SpawnPoint spawn)
    {
        Singleton<Dispather>.GetInstance().Logger.WriteLog(D, "Spawn mob");

        if (spawn == null)
        {
            yield break;
        }
        // Exits with no sound and without resetting _mobInterval when the live-enemy cap is
        // already reached, so a timed attempt repeats on the next frame.
        if (_currentActive >= _maxActiveEnemies)
        {
            yield break;
        }

        PlayMobSound(spawn);

        if (!_arenamode)
        {
            _arenamode = true;
            yield return SpawnMob(spawn, ArenaDelay);
            _arenamode = false;
        }
        else
        {
            yield return SpawnMob(spawn, ArenaDelay);
        }

        _mobInterval = MobTimer;
    }

    /// <summary>
    /// Adds a temporary AudioSource to the spawn point's object and destroys that component after 7
    /// seconds; the clip and the mixer group list are loaded once and cached, and if no group is
    /// named ZombiesSound, Find gives null.
    /// </summary>
    void PlayMobSound(SpawnPoint spawn)
    {
        AudioSource src = spawn.gameObject.AddComponent<AudioSource>();

        _mobClip = _mobClip ?? Resources.Load("Mob_Incoming") as AudioClip;

        if (_mixers.Count <= 0)
        {
            _mixers.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        }

        src.outputAudioMixerGroup = _mixers.Find((query) => { return query.name == "ZombiesSound"; });

        // A blend of 0.75 makes the sound mostly positional at the point, with some non-spatial
        // part.
        src.spatialBlend = 0.75f;

        src.clip = _mobClip;
        src.Play();

        Destroy(src, 7f);
    }

    /// <summary>
    /// Spawns up to mobSize enemies at one point, one per frame, stopping early at the cap; each
    /// pass raises point.spawnlimit by one before spawning, and that raise stays after the horde
    /// ends.
    /// </summary>
    IEnumerator SpawnMob(SpawnPoint point, int mobSize)
    {
        int i = 0;
        while (i < mobSize)
        {
            if (_currentActive >= _maxActiveEnemies)
            {
                break;
            }

            point.spawnlimit++;

            SpawnAtPointAllowed(point);

            yield return null;
            i++;
        }
    }

    #endregion

    #region SpawnPoints
    /// <summary>
    /// Points cycle through this queue: each frame the daemon tries the head and then moves it to
    /// the back, so every point gets a turn in order.
    /// </summary>
    List<SpawnPoint> _spawnQueue = new List<SpawnPoint>();

    public void Spawn(SpawnPoint point)
    {
        _spawnQueue.Add(point);
    }

    public void Spawn(SpawnPoint[] points)
    {
        _spawnQueue.AddRange(points);
    }

    /// <summary>
    /// Spawns one enemy at the point from the first pool whose name contains keyword, without the
    /// point's allowed pools, its spawned count or the live-enemy cap; a null point or no matching
    /// pool spawns nothing, and a point with spawnlimit zero or less is skipped.
    /// </summary>
    public void Spawn(SpawnPoint point, string keyword)
    {
        if (point != null && point.spawnlimit <= 0)
        {
            return;
        }

        for (int i = 0; i < Pools.Enemies.EnemyPools.Length; i++)
        {
            if (!Pools.Enemies.EnemyPools[i].name.Contains(keyword))
            {
                continue;
            }

            if (point != null)
            {
                SpawnAtPoint(point.transform.position, Pools.Enemies.EnemyPools[i]);
            }
            break;
        }
    }

    public void SpawnRemove(SpawnPoint point)
    {
        _spawnQueue.Remove(point);
    }

    SpawnPoint _point;

    Coroutine _spawnDaemonHandler;

    bool _spawnDaemonRunning;

    /// <summary>
    /// When more points are queued than the cap and arena mode is off, null points are removed and
    /// the queue is sorted by how close each point's MagnitudeFromStart is to the player's distance
    /// from the start; with the player at 40, a point at 38 (difference 2) comes before one at 60
    /// (difference 20).
    /// </summary>
    IEnumerator SpawnDaemon()
    {
        _spawnDaemonRunning = true;

        NavMesh.SamplePosition(GameObject.FindGameObjectWithTag("StartPoint").transform.position, out _startNavmeshHit, 10f, -1);
        Vector3 startPointPosition = _startNavmeshHit.position;

        if (_spawnQueue.Count > _maxActiveEnemies && !_arenamode)
        {
            NavMesh.SamplePosition(Player.position, out _playerNavmeshHit, 5f, -1);
            float distanceFromPlayer = Mathf.Sqrt(Utils.NavMeshDistance(_playerNavmeshHit.position, startPointPosition));

            _spawnQueue.RemoveAll((SpawnPoint query) => { return query == null; });

            _spawnQueue.Sort((SpawnPoint s1, SpawnPoint s2) =>
            {
                return Mathf.Abs(s1.MagnitudeFromStart - distanceFromPlayer).CompareTo(Mathf.Abs(s2.MagnitudeFromStart - distanceFromPlayer));
            });

            _mobSpawnPoint = _spawnQueue[_spawnQueue.Count - 1];
        }

        _mobInterval = MobTimer;

        // Each frame: one spawn attempt at the head, a wait of _delay after a success in arena
        // mode, a queue rotation, a horde check, then the horde timer drops by the frame time.
        while (true) // Main Spawn Daemon
        {
            bool spawnsuccess = TryToSpawn();

            if (spawnsuccess && ArenaMode)
            {
                yield return _delay;
            }
            // Rotates even after a failed attempt, so one blocked point does not stall the rest of
            // the queue.
            ScrollQueue(true);
            TrySpawnRegularMob();
            yield return new WaitForEndOfFrame();
            _mobInterval -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns true when the head passed every check, even if the point's own limit then prevents
    /// the spawn; the red, yellow and cyan debug rays mark points rejected as disallowed, out of
    /// sight, or too close.
    /// </summary>
    bool TryToSpawn()
    {
        if (_spawnQueue.Count <= 0 || _currentActive >= _maxActiveEnemies)
        {
            return false;
        }

        _point = _spawnQueue[0];

        if (_point == null)
        {
            // Null heads are removed here because ScrollQueue leaves a null head in place.
            _spawnQueue.RemoveAt(0);
            return false;
        }

        if (!_point.allowed)
        {
            Debug.DrawRay(_point.transform.position, Vector3.up * 5f, Color.red, 4f);
            return false;
        }

        if (!CheckPoint(_point))
        {
            Debug.DrawRay(_point.transform.position, Vector3.up * 5f, Color.yellow, 4f);
            return false;
        }

        if (!DistanceCheck(Player.position, _point.transform.position))
        {
            Debug.DrawRay(_point.transform.position, Vector3.up * 5f, Color.cyan, 4f);
            return false;
        }

        SpawnAtPointAllowed(_point);

        return true;
    }

    /// <summary>
    /// Compares squared distances: 475 means about 21.8 units and applies in arena mode on a
    /// non-arena level; otherwise MinRange gives 225, that is 15 units.
    /// </summary>
    protected virtual bool DistanceCheck(Vector3 playerPosition, Vector3 pointPosition)
    {
        if (!Singleton<Levels_Manager>.GetInstance().currentLevel.isArena && _arenamode)
        {
            return (playerPosition - pointPosition).sqrMagnitude > 475f;
        }

        return (playerPosition - pointPosition).sqrMagnitude > MinRange * MinRange;
    }

    /// <summary>
    /// With needAdd the head moves to the back, otherwise it is dropped; an empty queue or a null
    /// head is left untouched.
    /// </summary>
    void ScrollQueue(bool needAdd)
    {
        if (_spawnQueue.Count <= 0 || _spawnQueue[0] == null)
        {
            return;
        }

        if (needAdd)
        {
            _spawnQueue.Add(_spawnQueue[0]);
        }
        _spawnQueue.RemoveAt(0);
    }
    
    #endregion

    #region Point checks

    protected Transform Player;

    RaycastHit _cachedRaycastHit;

    /// <summary>
    /// A point passes only when Utils.Raycast from one unit above the player to 1.5 units above the
    /// point returns true and the hit collider is not tagged Enemy.
    /// </summary>
    bool CheckPoint(SpawnPoint point)
    {
        if (point == null)
        {
            return false;
        }

        // Looks the player up again when the cached transform is null or its object has been
        // destroyed.
        if (Player == null || Player.transform == null)
        {
            Player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        if (Player != null && Player.transform != null)
        {
            return (Utils.Raycast(Player.transform.position + Vector3.up, point.transform.position + (Vector3.up * 1.5f), ref _cachedRaycastHit) && !_cachedRaycastHit.collider.CompareTag("Enemy"));
        }
        else
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog("Cannot reach player");
            return false;
        }
    }

    /// <summary>
    /// Outside arena mode a point stops spawning once spawned reaches spawnlimit; the pool is
    /// chosen with Utils.RandomRange(0, Count - 1) over the point's allowed pools.
    /// </summary>
    void SpawnAtPointAllowed(SpawnPoint point)
    {
        if (point.spawned >= point.spawnlimit && !_arenamode)
        {
            return;
        }

        SpawnAtPoint(point.transform.position, point.GetAllowedPools()[Utils.RandomRange(0, point.GetAllowedPools().Count - 1)], point);
    }

    /// <summary>
    /// Each borrow raises _currentActive and each PutBack lowers it, so the cap holds only while
    /// releases go through PutBack; the pool is stored on the agent so it goes back to the same
    /// pool later.
    /// </summary>
    void SpawnAtPoint(Vector3 position, Pool<GameObject> pool, SpawnPoint point = null)
    {
        GameObject enemy = pool.Borrow();
        enemy.GetComponent<AI_Agent_Enemy>().pool = pool;
        enemy.transform.position = position;
        enemy.transform.LookAt(Player.position);
        AI_Agent_Enemy agent = enemy.GetComponent<AI_Agent_Enemy>();
        agent.ArenaMode = _arenamode;
        agent.point = point;
        if (point != null)
        {
            // The agent joins point.Spawned in every mode, but the spawned counter rises only
            // outside arena mode.
            point.Spawned.Add(agent);
            if (!_arenamode)
                point.spawned++;
        }

        enemy.SetActive(true);
        _currentActive++;
    }

    /// <summary>
    /// A null enemy or pool returns early and leaves the count unchanged.
    /// </summary>
    public void PutBack(GameObject enemy, Pool<GameObject> pool)
    {
        if (enemy == null || pool == null)
        {
            return;
        }

        pool.Release(enemy);
        _currentActive--;
    }

    Vector3 _origin;

    Vector3 _direction1;

    Vector3 _direction2;

    Vector3 _direction3;

    NavMeshHit _playerNavmeshHit;

    NavMeshHit _startNavmeshHit;

    NavMeshHit _mobPointNavmeshHit;

    NavMeshHit _mobPlayerNavmeshHit;
    #endregion
}
