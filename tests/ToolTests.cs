/*
 * Loads a level scene with StartLevel (or just boots), invokes editor and runtime components
 * through the host's "call <object> <Type.Method> [argument]" command, and checks what the calls
 * leave in the scene, the LightProbeGroup, LightmapSettings and the Log. Probe tests convert the
 * group's local positions to world space and match them within 1 cm. Several tests replace the
 * walkable navmesh with ClearWalkable/AddWalkable to get shapes whose expected probes can be
 * worked out by hand. Spherical harmonics are compared as flat arrays of 27 floats per probe. The
 * rest cover serialization, mesh edges, object pools, number parsing under a different locale and
 * UI sizing.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

/// <summary>
/// The editor tools and rendering helpers (light probes, spawn points, lighting variants, blob shadows, markers,
/// decals, open edges, pools) on the level scenes' objects, run as the editor runs them (an inspector button, a context
/// menu: the host's `call`), and the rules they rest on.
/// </summary>
public class ToolTests : GameTest
{
    static GameObject Generator { get { return Find("LightProbes"); } }

    /// <summary>The generator's probes in world space.</summary>
    static Vector3[] Probes()
    {
        return Generator.GetComponent<LightProbeGroup>().probePositions.Select(Generator.transform.TransformPoint).ToArray();
    }

    /// <summary>
    /// sqrMagnitude below 1e-4 means the points are less than 0.01 m apart.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-4f; }

    /// <summary>The 27 coefficients of each probe, in order.</summary>
    static float[] Floats(SphericalHarmonicsL2[] probes) { return probes.SelectMany(p => Enumerable.Range(0, 27).Select(k => p[k / 9, k % 9])).ToArray(); }

    [Fact]
    public void T1_ProbesAreGeneratedOnTheLabsNavmeshAndAsAGridOverTheStreet()
    {
        StartLevel();
        Assert.NotEqual(Vector3.zero, Generator.transform.position);
        // Clearing the group first keeps old probes from mixing with Generate's output.
        Generator.GetComponent<LightProbeGroup>().probePositions = new Vector3[0];
        Run("call LightProbes LightProbeFromNavmesh.Generate");
        var probes = Probes();
        // The property getter is called by its accessor name, and its answer comes back as text.
        Assert.Equal(probes.Length.ToString(), Run("call LightProbes LightProbeFromNavmesh.get_ProbesCount"));
        // A probe 0.1 m and one 3 m above each navmesh corner; every probe at one of those heights over the navmesh.
        foreach (var v in NavMesh.CalculateTriangulation().vertices)
            Assert.Equal(2, probes.Count(p => Near(p, v + Vector3.up * 0.1f) || Near(p, v + Vector3.up * 3f)));
        Assert.All(probes, p => Assert.Contains(new[] { 0.1f, 3f }, h => NavMesh.SamplePosition(p - Vector3.up * h, out var hit, 0.01f, NavMesh.AllAreas)));
        // Pairs each probe with every later one; a smallest distance of at least 1 m means no
        // near-duplicates survive.
        Assert.True(probes.SelectMany((p, i) => probes.Skip(i + 1), Vector3.Distance).Min() >= 1f);

        StartLevel(1);
        Assert.NotEqual(Vector3.zero, Generator.transform.position);
        Run("call LightProbes LightProbeFromNavmesh.Generate");
        probes = Probes();
        // The box (the floor, 40 m) in cells of 8 m: 6 x 6 points at 0.1 m and at 3 m, from corner to corner.
        Assert.Equal(72, probes.Length);
        Assert.Contains(new Vector3(-20f, 0.1f, -20f), probes);
        Assert.Contains(new Vector3(20f, 3f, 20f), probes);
        Assert.Empty(Errors);
    }

    [Fact]
    public void T1_EdgeProbesLieOnAnEdgeSlopingEitherWayAndAGridSideShorterThanACellIsOneCell()
    {
        StartLevel();
        // A triangle whose long side runs from (24, 0, 0) to (0, 0, 24): x falls as z rises.
        NavMesh.ClearWalkable();
        NavMesh.AddWalkable(new[] { Vector3.zero, new Vector3(24f, 0f, 0f), new Vector3(0f, 0f, 24f) }, new[] { 0, 1, 2 });
        Run("call LightProbes LightProbeFromNavmesh.Generate");
        var probes = Probes();
        // (18, 0.1, 6) lies on the long side, 6 m along each axis from (24, 0, 0).
        Assert.Contains(probes, p => Near(p, new Vector3(18f, 0.1f, 6f)));
        Assert.All(probes, p => Assert.Contains(new[] { 0.1f, 3f }, h => NavMesh.SamplePosition(p - Vector3.up * h, out var hit, 0.01f, NavMesh.AllAreas)));

        // The Street's box 5 m deep: one cell across it, 6 x 2 points at each height.
        StartLevel(1);
        var box = Generator.GetComponent<BoxCollider>();
        box.size = new Vector3(box.size.x, box.size.y, 5f);
        Run("call LightProbes LightProbeFromNavmesh.Generate");
        probes = Probes();
        // A 5 m depth fits in one cell, giving 2 rows × 6 points × 2 heights = 24. The rows sit on
        // the box's two faces, exactly 5 m apart.
        Assert.Equal(24, probes.Length);
        Assert.InRange(probes.Max(p => p.z) - probes.Min(p => p.z), 4.999f, 5.001f);
        Assert.Empty(Errors);
    }

    [Fact]
    public void T2_SpawnPointsAreMadeOnTheNavmeshMoreThan15MetresAlongThePathFromTheStart()
    {
        StartLevel();
        Run("call LightProbes LightProbeFromNavmesh.GenerateGO");
        // GenerateGO creates SpawnPoint objects named "Point_…" under "SpawnPoints", each
        // reachable by a complete path and more than 15 m from the start in a straight line.
        var points = Object.FindObjectsOfType<SpawnPoint>();
        Assert.NotEmpty(points);
        var start = Find("StartPoint").transform.position;
        var path = new NavMeshPath();
        foreach (var p in points)
        {
            Assert.Equal("SpawnPoints", p.transform.parent.name);
            Assert.StartsWith("Point_", p.name);
            Assert.True(NavMesh.CalculatePath(start, p.transform.position, NavMesh.AllAreas, path) && path.status == NavMeshPathStatus.PathComplete);
            Assert.True(Vector3.Distance(start, p.transform.position) > 15f);
            // DistanceFromStart is a fraction between 0.01 and 1, and the farthest point gets 1.
            Assert.InRange(p.DistanceFromStart, 0.01f, 1f);
        }
        Assert.Equal(1f, points.Max(p => p.DistanceFromStart));
        Assert.Null(Find("SpawnPoints/SpawnPoint1"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void T3_CleaningKeepsTheBakedProbesThatAreLit()
    {
        StartLevel();
        var baked = LightmapSettings.lightProbes;
        // A baked probe counts as lit when its 27 coefficients sum to more than 0.15. CleanDark
        // must keep exactly those, in their original order.
        var lit = baked.positions.Where((p, i) => Enumerable.Range(0, 27).Sum(k => baked.bakedProbes[i][k / 9, k % 9]) > 0.15f).ToArray();
        Run("call LightProbes LightProbeFromNavmesh.CleanDark");
        Assert.Equal(lit, Probes());
        // At least one probe is kept and one dropped, so the threshold separates them in this
        // scene.
        Assert.InRange(lit.Length, 1, baked.count - 1);
        // Lit by the Regular variant's light in the middle of the floor.
        Assert.All(lit, p => Assert.True(new Vector2(p.x, p.z).magnitude < 6f));
        Assert.Empty(Errors);
    }

    [Fact]
    public void T4_TheLightingVariantSwitchesFromTheLevelScriptsStepAndFromACall()
    {
        StartLevel();
        var lighting = Find("Lightmap_Controller").GetComponent<Lightmap_Controller>();
        var positions = LightmapSettings.lightProbes.positions;
        // The action the Lab's script waits for (the terminal's) lets it run its next step: SwitchToLM "Emergency".
        Run("call ScriptEditor ScriptEditor.NextStep");
        Assert.False(Find("Lights/Regular").activeSelf);
        Assert.True(Find("Lights/Emergency").activeSelf);
        Assert.Equal("LabEmergency_Intensity", LightmapSettings.lightmaps[0].lightmapFar.name);
        Assert.Equal("LabEmergency_Direction", LightmapSettings.lightmaps[0].lightmapNear.name);
        Assert.Equal("LabEmergencySky", RenderSettings.skybox.name);
        // The current probes must equal a fresh ToolScene.Bake of the original positions for the
        // Emergency variant.
        Assert.Equal(Floats(ToolScene.Bake(positions, lighting, Lightmap_Controller._LigtmapType.Emergency)), Floats(LightmapSettings.lightProbes.bakedProbes));

        // LoadLM takes the variant's name as its argument.
        Run("call Lightmap_Controller Lightmap_Controller.LoadLM Night");
        Assert.True(Find("Lights/Night").activeSelf && !Find("Lights/Emergency").activeSelf);
        Assert.Equal("LabNightSky", RenderSettings.skybox.name);
        Assert.Equal(Floats(ToolScene.Bake(positions, lighting, Lightmap_Controller._LigtmapType.Night)), Floats(LightmapSettings.lightProbes.bakedProbes));
        Assert.Empty(Errors);
    }

    [Fact]
    public void SphericalHarmonicsAreStored27FloatsAProbeChannelByChannelAndATrailingPartOfAProbeIsDropped()
    {
        var probes = new SphericalHarmonicsL2[2];
        for (int j = 0; j < 2; j++)
            for (int k = 0; k < 27; k++) probes[j][k / 9, k % 9] = j * 100 + k;
        var values = Serializer.SerializeSH(probes);
        // The serialized order matches Floats: channel by channel, probe after probe.
        Assert.Equal(Enumerable.Range(0, 27).Select(k => (float)k).Concat(Enumerable.Range(100, 27).Select(k => (float)k)), values);
        Assert.Equal(Floats(probes), Floats(Serializer.DeSerializeSH(values)));
        // Six extra floats are fewer than one probe's 27, so deserializing still yields two
        // probes.
        Assert.Equal(Floats(probes), Floats(Serializer.DeSerializeSH(values.Concat(new float[6]).ToArray())));
    }

    [Fact]
    public void NearbyProbesAreWeldedToTheFirstAndSharedCornersAndEdgesGiveOneProbe()
    {
        Boot();
        var generator = new GameObject("LightProbes").AddComponent<LightProbeFromNavmesh>();
        // The generator sits away from the origin so its local probe positions differ from world
        // ones.
        generator.transform.position = new Vector3(5f, 0f, 5f);
        // A 16 m square in two triangles (sharing a corner pair and the diagonal) and a sliver at its first corner.
        NavMesh.ClearWalkable();
        NavMesh.AddWalkable(new[] { Vector3.zero, new Vector3(16, 0, 0), new Vector3(16, 0, 16), new Vector3(0, 0, 16), new Vector3(0.5f, 0, -0.3f), new Vector3(0.3f, 0, -0.5f) },
            new[] { 0, 1, 2, 0, 2, 3, 0, 4, 5 });
        generator.Generate();
        NavMesh.ClearWalkable();
        // Corners, side and diagonal midpoints (edges of 16 and 22.6 m, split every 8 m) and the two incentres.
        float r = 16f - 8f * Mathf.Sqrt(2f);
        var ground = new[] { new Vector3(0, 0, 0), new Vector3(16, 0, 0), new Vector3(16, 0, 16), new Vector3(0, 0, 16), new Vector3(8, 0, 0), new Vector3(16, 0, 8),
            new Vector3(0, 0, 8), new Vector3(8, 0, 16), new Vector3(8, 0, 8), new Vector3(16 - r, 0, r), new Vector3(r, 0, 16 - r) };
        var probes = generator.GetComponent<LightProbeGroup>().probePositions.Select(generator.transform.TransformPoint).ToArray();
        // 11 ground points × 2 heights = 22, so the shared edges, the diagonal and the sliver add
        // no extra probes.
        Assert.Equal(22, probes.Length);
        Assert.All(ground, g => Assert.Single(probes, p => (p - g - Vector3.up * 0.1f).sqrMagnitude < 1e-3f));
        Assert.All(ground, g => Assert.Single(probes, p => (p - g - Vector3.up * 3f).sqrMagnitude < 1e-3f));
    }

    [Fact]
    public void T7_TheDummysBlobShadowsFollowItsBonesOnTheFloor()
    {
        StartLevel();
        var dummy = Find("Dummy").transform;
        var ankle = Find("Dummy/root hips/left ankle").transform;
        var hips = Find("Dummy/root hips").transform;
        ankle.position += new Vector3(0.3f, 0.4f, 0.5f);
        hips.position += new Vector3(0f, -0.2f, 0.2f);
        Wait(0.1f);
        // Each shadow takes its bone's x and z and sits 0.15 m above the Dummy root's height.
        Assert.Equal(new Vector3(ankle.position.x, dummy.position.y + 0.15f, ankle.position.z), Find("Dummy/Left Shadow").transform.position);
        Assert.Equal(new Vector3(hips.position.x, dummy.position.y + 0.15f, hips.position.z), Find("Dummy/Pelvis Shadow").transform.position);
        var right = Find("Dummy/root hips/right ankle").transform.position;
        Assert.Equal(new Vector3(right.x, dummy.position.y + 0.15f, right.z), Find("Dummy/Right Shadow").transform.position);
        Assert.Empty(Errors);
    }

    [Fact]
    public void T8_TheCratesMarkerGrowsNearThePlayerFacesTheCameraAndTurnsGreenWhenUsable()
    {
        StartLevel(2, "Arenas");
        var marker = Find("Crate/Marker").transform;
        var material = marker.GetComponent<MeshRenderer>().material;
        Wait(0.5f);
        Assert.Equal(new Vector3(1.5f, 0f, 1f), marker.localScale);
        Assert.Equal(Color.red, material.GetColor("_Color"));
        Find("Player").transform.position = marker.position + new Vector3(3f, -0.5f, -4f);
        Wait(0.5f);
        Assert.Equal(Vector3.one, marker.localScale);
        // The player is 3 m along x and −4 m along z from the marker, and the height offset is
        // ignored, so the marker faces (0.6, 0, −0.8).
        Assert.True(Near(new Vector3(0.6f, 0f, -0.8f), marker.forward));
        // Enabling the interaction target turns the marker from red to green.
        Run("call Crate InteractionTarget_SendMessage.Enable");
        Assert.Equal(Color.green, material.GetColor("_Color"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void T9_ThePlayersCameraSortsOpaqueObjectsFrontToBack()
    {
        StartLevel();
        Assert.Equal(OpaqueSortMode.FrontToBack, Find("Player/Camera").GetComponent<Camera>().opaqueSortMode);
    }

    [Fact]
    public void T11_TheDecalIsPlacedOnTheWhiteboardFacingOut()
    {
        StartLevel();
        var decal = Find("Decal").transform;
        var before = decal.position;
        Run("call Decal DecalPlacer.Place");
        float face = Find("Whiteboard").GetComponent<BoxCollider>().bounds.min.z;
        // Place keeps the decal's x and y and moves it 5 mm in front of the whiteboard's lowest-z
        // face, facing −z.
        Assert.True(Near(new Vector3(before.x, before.y, face - 0.005f), decal.position));
        Assert.True(Near(Vector3.back, decal.forward));
        Assert.Empty(Errors);
    }

    [Fact]
    public void T12_TheOpenEdgesOfTheWhiteboardAreItsOutlineAndAClosedMeshHasNone()
    {
        StartLevel();
        Run("call Whiteboard EdgeTest.OnDrawGizmos");
        var drawn = Log.Where(l => l.StartsWith("Gizmos.DrawLine")).OrderBy(l => l);
        // The four edges of the 2 × 1 m outline at z 19.8, sorted as strings, with the direction
        // each is drawn in.
        Assert.Equal(new[] { "Gizmos.DrawLine (-1.0, 1.0, 19.8) (-1.0, 2.0, 19.8)", "Gizmos.DrawLine (-1.0, 2.0, 19.8) (1.0, 2.0, 19.8)", "Gizmos.DrawLine (1.0, 1.0, 19.8) (-1.0, 1.0, 19.8)", "Gizmos.DrawLine (1.0, 2.0, 19.8) (1.0, 1.0, 19.8)" }, drawn);
        // Every edge of these four triangles appears in exactly two of them (0-1 in the first and
        // second, for example), so none is open.
        var tetrahedron = new Mesh { vertices = new Vector3[4], triangles = new[] { 0, 1, 2, 0, 3, 1, 1, 3, 2, 2, 3, 0 } };
        Assert.Empty(EdgeTest.BuildManifoldEdges(tetrahedron));
    }

    [Fact]
    public void T13_EffectAndZombiePoolsAreFilledByTheirNamesAndLendTheirObjects()
    {
        Boot();
        var manager = EffectManager.GetInstance().transform;
        Wait(0.1f);
        // "name_size_scale": each pool's size of copies, waiting hidden under the EffectManager.
        Assert.NotEmpty(Pools.Effects.EffectPools);
        foreach (var pool in Pools.Effects.EffectPools)
            Assert.Equal(int.Parse(pool.name.Split('_')[1]), Enumerable.Range(0, manager.childCount).Count(i => manager.GetChild(i).name == pool.name + "(Clone)" && !manager.GetChild(i).gameObject.activeSelf));
        EffectManager.GetInstance().InstantiateEffect("Concrete", new Vector3(1f, 2f, 3f), Vector3.up);
        // The lent effect is the only EffectController without a parent.
        var hit = Object.FindObjectsOfType<EffectController>().Single(e => e.transform.parent == null).transform;
        Assert.Equal("Concrete_10_1(Clone)", hit.name);
        Assert.Equal(new Vector3(1f, 2f, 3f), hit.position);
        Assert.True(Near(Vector3.up, hit.forward));
        // After 3.2 s the effect is back under the manager and hidden.
        Wait(3.2f);
        Assert.Same(manager, hit.parent);
        Assert.False(hit.gameObject.activeSelf);

        // One zombie pool per prefab under "New2"; a zombie lent is kept across scenes, 1.25 to 1.35 times the prefab's size.
        Assert.Equal(Resources.LoadAll("New2").Select(o => o.name), Pools.Enemies.EnemyPools.Select(p => p.name));
        var doctors = Pools.Enemies.GetEnemyPoolByName("Doctor").Single();
        var zombie = doctors.Borrow();
        Assert.Equal("DontDestroyOnLoad", zombie.scene.name);
        Assert.InRange(zombie.transform.localScale.x, 1.25f, 1.35f);
        doctors.Release(zombie);
        Assert.False(zombie.activeSelf);
        // Released zombies are hidden, and the next Borrow hands back the same object.
        Assert.Same(zombie, doctors.Borrow());
        Assert.Empty(Errors);
    }

    [Fact]
    public void T13_AnEffectsScaleIsReadWithAPointWhateverTheLocale()
    {
        Boot();
        using (StandIn.AssetScope())
            StandIn.RegisterResource("LocaleEffects/Blood_1_0.5", new GameObject("Blood_1_0.5"));
        var previous = CultureInfo.CurrentCulture;
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        // A culture with a comma as decimal separator; reading "0.5" through it would give the
        // wrong scale, so the test expects a point to be read either way.
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            // LoadEffects is private and static, so it is reached by reflection and given the
            // folder to load.
            var load = typeof(Pools.Effects).GetMethod("LoadEffects", BindingFlags.NonPublic | BindingFlags.Static);
            var pool = ((Smooth.Pools.Pool<GameObject>[])load.Invoke(null, new object[] { "LocaleEffects" })).Single();
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), pool.Borrow().transform.localScale);
        }
        finally { CultureInfo.CurrentCulture = previous; }
    }

    [Fact]
    public void T14_ThePanelIsSizedByItsShownButtons()
    {
        Boot();
        var panel = Find("Canvas/MainUI/GPG_Buttons").GetComponent<RectTransform>();
        // The panel is 160 high before login and 400 once the login finishes.
        Assert.Equal(new Vector2(0f, 160f), panel.sizeDelta);
        Run("click Canvas/MainUI/GPG_Buttons/Login");
        Wait(2.1f);
        Assert.Equal(new Vector2(0f, 400f), panel.sizeDelta);
    }
}
