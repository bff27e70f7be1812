/*
 * Starts a level and checks the zombie AI: spawn points rated by the director, the respawner's
 * queues and counters, chasing, biting, eating, breaking barricades, dying and crawling. Zombies
 * are mostly made through SpawnAt, which calls the respawner directly and picks out the new one by
 * comparing the active zombies before and after. States are read from GetUnit().State, and private
 * fields of the respawner and NewAI are read by name through Field. Each test first calls
 * StartLevel, then places the player, spawns, and waits in game time before asserting.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The zombies' jobs (spawning, chasing, biting, eating, breaking barricades, dying, crawling), played in a level
/// started from the host.
/// </summary>
public class ZombieTests : GameTest
{
    /// <summary>
    /// Evaluated on every access rather than cached, so each test reaches the respawner of the
    /// level it has just started.
    /// </summary>
    static IRespawner Respawner { get { return Dispather.GetInstance().Respawner; } }
    static Agent_Human Human { get { return Find("Player/Camera").GetComponent<Agent_Human>(); } }
    static StatisticsManager Stats { get { return StatisticsManager.GetInstance(); } }
    /// <summary>
    /// Unity's FindObjectsOfType skips inactive objects, so a zombie put back in its pool drops out
    /// of this array.
    /// </summary>
    static AI_Agent_Enemy[] Active { get { return Object.FindObjectsOfType<AI_Agent_Enemy>(); } }
    static SpawnPoint Point(string name) { return Find(name).GetComponent<SpawnPoint>(); }

    /// <summary>Spawns a zombie at a point as the Spawn*Zombie script steps do, and returns it.</summary>
    static AI_Agent_Enemy SpawnAt(string point, string keyword = "Doctor") { return SpawnAt(Point("SpawnPoints/" + point), keyword); }

    /// <summary>
    /// Relies on Spawn making the zombie at once; Single throws if the call produced no new zombie
    /// or more than one, so a spawn that brings a horde fails here.
    /// </summary>
    static AI_Agent_Enemy SpawnAt(SpawnPoint p, string keyword)
    {
        var before = Active;
        Respawner.Spawn(p, keyword);
        return Active.Except(before).Single();
    }

    /// <summary>
    /// The height 1.6 matches the offset that standAt uses further down.
    /// </summary>
    static void PlacePlayer(float x, float z) { Player.position = new Vector3(x, 1.6f, z); }

    static bool Hidden(Vector3 point)
    {
        RaycastHit hit;
        // The line runs from one metre above the player to 1.5 m above the point, and the point
        // counts as hidden only when the first collider hit is named "Block". A clear line, or any
        // other obstacle, means it is visible.
        return Physics.Linecast(Player.position + Vector3.up, point + Vector3.up * 1.5f, out hit) && hit.collider.name == "Block";
    }

    /// <summary>
    /// Only forwards to Ui.Get with the member's name, as with _spawnQueue, _mobQueue,
    /// _currentActive and NewAI's Targets.
    /// </summary>
    static T Field<T>(object target, string name) { return Ui.Get<T>(target, name); }

    [Fact]
    public void G24_TheDirectorRatesThePointsAndOnlyTheKeptOnesOfferThemselves()
    {
        StartLevel();
        var director = Find("SpawnPoints").GetComponent<AIDirector>();
        var all = Object.FindObjectsOfType<SpawnPoint>();
        Assert.Equal(8, all.Length);
        var start = GameObject.FindGameObjectWithTag("StartPoint").transform.position;
        foreach (var p in director.Points)
        {
            Assert.Equal(Mathf.Clamp(director.HardnessOverDistance.Evaluate(p.DistanceFromStart), 0, 1), p.Hardness);
            // The limit is the hardness times seven, truncated and raised to at least one:
            // hardness 0.5 gives 3, 1 gives 7, and 0.1 gives 0, which becomes 1.
            Assert.Equal(Mathf.Max((int)(p.Hardness * 7), 1), p.spawnlimit);
            Assert.Equal(Vector3.Distance(start, p.transform.position), p.MagnitudeFromStart, 3);
        }
        // Thinned-out points lose their trigger, so only the kept ones reach the respawner's queues.
        Assert.All(all, p => Assert.Equal(director.Points.Contains(p), p.GetComponent<SphereCollider>().enabled));
        var queue = Field<List<SpawnPoint>>(Respawner, "_spawnQueue");
        Assert.Equal(director.Points.OrderBy(p => p.name), queue.OrderBy(p => p.name));
        // The mob queue is capped at six: eight queued points give 6, four give 4.
        Assert.Equal(Mathf.Min(queue.Count, 6), Field<List<SpawnPoint>>(Respawner, "_mobQueue").Count);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G25_AZombieAppearsAtAHiddenPointCountsAgainstItsLimitAndGoesBackToItsPool()
    {
        StartLevel();
        Assert.Equal(7, Pools.Enemies.EnemyPools.Length);
        Respawner.StartSpawn();
        // Steps single frames, at most ten, so that Assert.Single catches the very first zombie
        // before others follow.
        for (int i = 0; i < 10 && Active.Length == 0; i++) StandIn.Step(1);
        var first = Assert.Single(Active);
        var point = first.point;
        Assert.Equal(point.transform.position, first.transform.position);
        // A spawn needs both conditions: the block must hide it and it must be more than 15 m
        // away.
        Assert.True(Hidden(point.transform.position) && Vector3.Distance(Player.position, point.transform.position) > 15f);
        Assert.Equal(1, point.spawned);
        Assert.Contains(first, point.Spawned);
        Wait(2f);
        var zombies = Active;
        Assert.InRange(zombies.Length, 2, 15);
        Assert.Equal(zombies.Length, Field<int>(Respawner, "_currentActive"));
        Assert.All(Object.FindObjectsOfType<SpawnPoint>(), p => Assert.InRange(p.spawned, 0, p.spawnlimit));
        // The live count, the respawner's counter and the sum over the points must all agree,
        // which shows every spawn is booked against exactly one point.
        Assert.Equal(zombies.Length, Object.FindObjectsOfType<SpawnPoint>().Sum(p => p.spawned));

        // With the points closed, the one that dies goes back to its pool, which lends it out again afresh.
        foreach (var p in Object.FindObjectsOfType<SpawnPoint>()) p.allowed = false;
        first.Die();
        Wait(2f);
        Assert.False(first.gameObject.activeSelf);
        Assert.DoesNotContain(first, point.Spawned);
        Assert.Equal(zombies.Length - 1, Field<int>(Respawner, "_currentActive"));
        // Dropping the first seven characters of the pool's object name gives the keyword that
        // picks that pool again. Getting the same object back shows the pool reuses it, and the
        // next two checks show it comes back reset.
        Assert.Same(first, SpawnAt(point, first.pool.name.Substring(7)));
        Assert.Equal(25, first.Health);
        Assert.Equal(NewAI.AIUnitState.Idle, first.GetUnit().State);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G25_MorePointsQueuedThanTheCapAtEqualDistancesStillSpawn()
    {
        StartLevel();
        var queue = Field<List<SpawnPoint>>(Respawner, "_spawnQueue");
        // Sixteen entries for one point put more in the queue than the cap, all at the same
        // distance.
        for (int i = 0; i < 16; i++) Respawner.Spawn(queue[0]);
        Respawner.StartSpawn();
        Wait(1f);
        Assert.NotEmpty(Active);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SpawnsKeepFifteenMetresFromThePlayerAndOutOfHisSight()
    {
        StartLevel();
        // Near the block every hidden point is closer than 15 m, and the others are in plain view.
        PlacePlayer(12f, 4f);
        Respawner.StartSpawn();
        Wait(2f);
        Assert.Empty(Active);
        // From here the hidden points are far enough away, so spawning can begin.
        PlacePlayer(0f, -15f);
        Wait(1f);
        Assert.NotEmpty(Active);
        Assert.All(Active, z => Assert.True(Hidden(z.point.transform.position)));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheRespawnerDespawnsOnlyZombiesThatAreNotBusyHunting()
    {
        StartLevel(2, "Arenas");
        PlacePlayer(-8f, -10f);
        // Closing the points keeps the respawner from adding zombies of its own, while the direct
        // Spawn calls below still work.
        foreach (var p in Object.FindObjectsOfType<SpawnPoint>()) p.allowed = false;
        Respawner.StartSpawn();
        var hunter = SpawnAt("SpawnPoint5");
        var idler = SpawnAt("SpawnPoint1");
        Wait(0.5f);
        Assert.Equal(NewAI.AIUnitState.Chase, hunter.GetUnit().State);
        Assert.Equal(NewAI.AIUnitState.Idle, idler.GetUnit().State);
        Respawner.Despawn(hunter);
        Respawner.Despawn(idler);
        Wait(0.2f);
        Assert.True(hunter.gameObject.activeSelf);
        Assert.False(idler.gameObject.activeSelf);
        // The chasing zombie refused is not left waiting in the queue either.
        Assert.Empty(Field<List<AI_Agent_Enemy>>(Respawner, "_despawnQueue"));
        // Despawning all at once also drops the ones still queued, so none goes back to its pool twice.
        Respawner.Despawn(SpawnAt("SpawnPoint1"));
        // The zombie queued just above must not be returned a second time.
        Respawner.DespawnAll();
        Wait(0.2f);
        Assert.Empty(Active);
        Assert.Equal(0, Field<int>(Respawner, "_currentActive"));
    }

    [Fact]
    public void G26_TheArenaWaveBringsAHordeAndArenaModeSetsEveryZombieOnThePlayer()
    {
        // A static counter outlives the level, so it is reset to make the goal start the first
        // wave.
        ObjectiveManager.WaveCounter = 0;
        StartLevel(2, "Arenas");
        // The arena script's kill goal starts the first wave: spawning, and a horde from a point the player came near.
        GameObject.Find("ObjectiveManager").SendMessage("SetFragGoal", 20f);
        Wait(0.5f);
        // Groups the zombies by the point they came from and takes the largest group as the horde.
        var horde = Active.GroupBy(z => z.point).OrderByDescending(g => g.Count()).First();
        Assert.True(horde.Count() >= 10);
        var sound = horde.Key.GetComponent<AudioSource>();
        Assert.Equal("Mob_Incoming", sound.clip.name);
        Assert.True(sound.isPlaying);
        Assert.All(horde, z => Assert.Same(Human.gameObject, z.CurrentTarget));
        // Arena mode stays off until ArenaOn is called below.
        Assert.False(((RespawnManagerMain)Respawner).ArenaMode);
        // The ArenaOn step: every zombie, even one behind the block, hunts the player.
        Respawner.ArenaOn();
        Wait(1f);
        Assert.True(Active.Length > 10);
        Assert.All(Active, z => Assert.Same(Human.gameObject, z.CurrentTarget));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheSpawnMobStepBringsAHordeFromARandomPointOfItsArea()
    {
        StartLevel();
        var point = Find("SpawnArea").GetComponent<SpawnArea>().GetRandomPoint();
        Assert.StartsWith("MobPoint", point.name);
        Respawner.SpawnMob(point);
        Wait(0.5f);
        Assert.Equal(10, Active.Count(z => z.point == point));
        // An area with no points yields null rather than throwing.
        Assert.Null(new GameObject("EmptyArea").AddComponent<SpawnArea>().GetRandomPoint());
    }

    [Fact]
    public void G27_AZombieChasesThePlayerAndBitesHim()
    {
        StartLevel(2, "Arenas");
        PlacePlayer(-8f, -10f);
        var zombie = SpawnAt("SpawnPoint5");
        var unit = zombie.GetUnit();
        Wait(0.5f);
        Assert.Equal(NewAI.AIUnitState.Chase, unit.State);
        Assert.Same(Human.gameObject, zombie.CurrentTarget);
        // Polls up to 40 times 0.1 s for the attack to begin, then checks the distance from the
        // camera at which it began.
        for (int i = 0; i < 40 && unit.State != NewAI.AIUnitState.Attack; i++) Wait(0.1f);
        Assert.InRange(Vector3.Distance(zombie.transform.position, Human.transform.position), 3.5f, 4f);
        Wait(2.1f);
        // Two or three bites land in 2.1 s of attacking.
        Assert.InRange(Stats.Bites, 2, 3);
        Assert.InRange(Human.Health, 70, 98);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AZombieKeepsBitingWithinItsToleranceAndChasesBeyond()
    {
        StartLevel(2, "Arenas");
        // Near enough to SpawnPoint5 that the zombie attacks within 0.3 s.
        PlacePlayer(-12f, -8f);
        var zombie = SpawnAt("SpawnPoint5");
        Wait(0.3f);
        Assert.Equal(NewAI.AIUnitState.Attack, zombie.GetUnit().State);
        // Steps the player back along the line so the camera is at a given distance from the zombie.
        System.Action<float> standAt = d =>
        {
            var away = Player.position - zombie.transform.position;
            away.y = 0f;
            // Keeps the height at 1.6 m, so the ground distance is sqrt(d² − 1.6²): 4.3 gives
            // about 3.99 m, and 4.5 gives about 4.21 m.
            Player.position = zombie.transform.position + away.normalized * Mathf.Sqrt(d * d - 1.6f * 1.6f) + Vector3.up * 1.6f;
            // One frame lets the AI judge the new distance before the state is read.
            StandIn.Step(1);
        };
        standAt(4.3f);
        Assert.Equal(NewAI.AIUnitState.Attack, zombie.GetUnit().State);
        // The switch lies between 4.3 and 4.5 m, so the zombie keeps biting a little beyond where
        // the attack began.
        standAt(4.5f);
        Assert.Equal(NewAI.AIUnitState.Chase, zombie.GetUnit().State);
    }

    [Fact]
    public void ZombiesHearABeaconWithinItsRadiusAndALureDrawsEvenAHunter()
    {
        StartLevel(2, "Arenas");
        PlacePlayer(-8f, -10f);
        var idler = SpawnAt("SpawnPoint1");
        var hunter = SpawnAt("SpawnPoint5");
        Wait(0.3f);
        var ai = NewAI.GetInstance();
        var noise = idler.transform.position + new Vector3(-10f, 0f, 0f);
        // The noise is 10 m from the idler, so a radius of 9.9 misses it and 10.1 reaches it. The
        // state is read at once, with no wait.
        ai.AddBeacon(noise, 9.9f);
        Assert.Equal(NewAI.AIUnitState.Idle, idler.GetUnit().State);
        ai.AddBeacon(noise, 10.1f);
        Assert.Equal(NewAI.AIUnitState.Walk, idler.GetUnit().State);
        Assert.Equal(noise, idler.GetComponent<NavMeshAgent>().destination);
        ai.AddBeacon(hunter.transform.position, 5f);
        Assert.Equal(NewAI.AIUnitState.Chase, hunter.GetUnit().State);
        // With the third argument set, the beacon draws off a zombie that is chasing and clears
        // its target, which a plain beacon does not.
        ai.AddBeacon(hunter.transform.position, 5f, true);
        Assert.Equal(NewAI.AIUnitState.Walk, hunter.GetUnit().State);
        Assert.Null(hunter.CurrentTarget);
    }

    [Fact]
    public void G28_ZombiesEatACorpseAndACivilianTheyKilled()
    {
        StartLevel();
        var eater = SpawnAt("SpawnPoint6");
        var marker = Find("Corpse").transform.GetChild(0).gameObject;
        Wait(3f);
        Assert.Same(marker, eater.EatTarget);
        Assert.Equal(NewAI.AIUnitState.Eat, eater.GetUnit().State);
        // The marker's height is replaced by zero, so only the ground distance is checked.
        Assert.True(Vector3.Distance(eater.transform.position, new Vector3(marker.transform.position.x, 0f, marker.transform.position.z)) <= 1f);

        var civilian = Find("Civilian").GetComponent<AI_Agent_Neutral>();
        var hunter = SpawnAt("SpawnPoint5");
        Wait(0.5f);
        Assert.Same(civilian.gameObject, hunter.CurrentTarget);
        Wait(1f);
        Assert.Equal(0, civilian.Health);
        Assert.Same(Find("Civilian/Hips"), hunter.EatTarget);
        Assert.Equal(NewAI.AIUnitState.Eat, hunter.GetUnit().State);

        // Civilians and the player leave NewAI's targets as they go.
        var targets = Field<List<GameObject>>(NewAI.GetInstance(), "Targets");
        // The player and the civilian.
        Assert.Equal(2, targets.Count);
        SceneManager.LoadScene("MainMenu");
        Wait(0.1f);
        // The list read before the scene change is emptied in place, so the same list object is
        // left with no targets.
        Assert.Empty(targets);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G29_AZombieBreaksABarricadeAndMovesOn()
    {
        StartLevel();
        var barricade = Find("Barricade").GetComponent<AI_Agent_Barricade>();
        Assert.Equal(300, barricade.Health);
        var zombie = SpawnAt("SpawnPoint4");
        Wait(2.1f);
        Assert.Same(barricade.gameObject, zombie.CurrentTarget);
        Assert.Equal(NewAI.AIUnitState.Attack, zombie.GetUnit().State);
        // About two seconds of attacks take between 2 and 20 points from its 300.
        Assert.InRange(barricade.Health, 280, 298);
        // Leaves one point, so the next hit breaks it.
        barricade.Health = 1;
        Wait(1f);
        Assert.True(barricade.Health <= 0);
        Assert.True(Find("Barricade/Destroyed").activeSelf);
        Assert.NotSame(barricade.gameObject, zombie.CurrentTarget);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G17_AZombieShotDeadBurnsOutAndTheKillCounts()
    {
        StartLevel(2, "Arenas");
        foreach (var p in Object.FindObjectsOfType<SpawnPoint>()) p.allowed = false;
        Respawner.StartSpawn();
        PlacePlayer(-8f, -10f);
        var zombie = SpawnAt("SpawnPoint5");
        var chest = zombie.transform.Find("master/Reference/Hips/Spine/Spine1");
        // The player keeps the crosshair on its chest and the gun fires by itself (auto-fire).
        for (int i = 0; i < 30 && Stats.Kills == 0; i++)
        {
            // Aims 0.15 m along the chest's up axis. The body turns only in yaw and the camera
            // only in pitch, as the look controls would.
            var look = Quaternion.LookRotation(chest.position + chest.up * 0.15f - Human.transform.position).eulerAngles;
            Player.rotation = Quaternion.Euler(0f, look.y, 0f);
            Human.transform.localRotation = Quaternion.Euler(look.x, 0f, 0f);
            Wait(0.1f);
        }
        Assert.Equal(1, Stats.Kills);
        Assert.Equal(NewAI.AIUnitState.Dead, zombie.GetUnit().State);
        Wait(1.1f);
        var sparks = Find("FireSparks_5_1(Clone)");
        Assert.True(sparks.activeSelf);
        // The sparks appear at the hips bone about a second after death.
        Assert.Equal(zombie.transform.Find("master/Reference/Hips").position, sparks.transform.position);
        Wait(1f);
        // Once the _Value on its first material passes 0.9, the zombie is already inactive.
        Assert.True(zombie.ZombieMaterials[0].GetFloat("_Value") > 0.9f);
        Assert.False(zombie.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void G18_AZombieThatLosesALegFallsAndCrawls()
    {
        StartLevel(2, "Arenas");
        PlacePlayer(-8f, -10f);
        var zombie = SpawnAt("SpawnPoint5");
        var unit = zombie.GetUnit();
        Wait(0.5f);
        // A sniper shot always takes a limb off.
        Human.CurrentWeapon.WeaponClass = Weapon.WeaponClassType.SniperRifle;
        var legs = zombie.GetComponentsInChildren<Zombie_Leg>();
        legs[0].Hit(1);
        Assert.Equal(1, unit.LegsCount);
        Assert.True(legs[0].transform.localScale.magnitude < 0.001f);
        legs[1].Hit(1);
        // Hitting the second leg once leaves the count at one. Only its next hit, further down,
        // brings it to zero.
        Assert.Equal(1, unit.LegsCount);
        Wait(1.1f);
        Assert.Equal(NewAI.AIUnitState.Chase, unit.State);
        Assert.Equal(Animator.StringToHash("Crawl"), zombie.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        var at = zombie.transform.position;
        Wait(1f);
        // Crawling covers 0.3 to 0.5 m in a second.
        Assert.InRange(Vector3.Distance(at, zombie.transform.position), 0.3f, 0.5f);
        legs[1].Hit(1);
        Assert.Equal(0, unit.LegsCount);
        // Three leg hits of 1 at three times the damage take 9, so 25 − 9 = 16.
        Assert.Equal(16, zombie.Health);
        Assert.Empty(Errors);
    }
}
