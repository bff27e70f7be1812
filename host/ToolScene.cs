using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using LightmapType = Lightmap_Controller._LigtmapType;

namespace Host
{
    /// <summary>
    /// The editor tools and rendering helpers as the level scenes hold them: each level's light-probe
    /// generator with its baked probes and its lighting variants (Lightmap_Controller); in the Lab a whiteboard with a
    /// decal to snap onto it and an open-edge check, and a dummy with blob shadows; in the Yard a crate with an
    /// interaction marker. The editor runs the tools from inspector buttons and context menus; here `call` does.
    /// </summary>
    public static class ToolScene
    {
        /// <summary>Each level's lighting variants; the scene is saved with the first.</summary>
        static readonly Dictionary<string, LightmapType[]> Variants = new Dictionary<string, LightmapType[]>
        {
            { "Lab", new[] { LightmapType.Regular, LightmapType.Emergency, LightmapType.Night } },
            { "Street", new[] { LightmapType.Regular, LightmapType.Evening, LightmapType.Night } },
            { "Yard", new[] { LightmapType.Regular, LightmapType.Night } },
        };

        /// <summary>Per variant: the light everywhere, and the light of each of its lamps at one metre.</summary>
        static readonly Dictionary<LightmapType, Color[]> Colours = new Dictionary<LightmapType, Color[]>
        {
            { LightmapType.Regular, new[] { new Color(0.02f, 0.02f, 0.02f), new Color(1f, 1f, 0.9f) } },
            { LightmapType.Emergency, new[] { new Color(0.01f, 0f, 0f), new Color(0.8f, 0.05f, 0.05f) } },
            { LightmapType.Evening, new[] { new Color(0.2f, 0.1f, 0.05f), new Color(0.8f, 0.4f, 0.1f) } },
            { LightmapType.Night, new[] { new Color(0.01f, 0.01f, 0.03f), new Color(0.2f, 0.2f, 0.4f) } },
        };

        /// <summary>Where each variant's lamp hangs, in fractions of the floor's half size from its centre.</summary>
        static readonly Vector3[] LampSpots = { Vector3.zero, new Vector3(-1f, 0f, -1f), new Vector3(1f, 0f, 1f) };

        /// <summary>Registers this part's scenes and assets (once per process).</summary>
        public static void Register()
        {
        }

        /// <summary>Adds this part's objects to a level scene while it is built (after its walkable floor).</summary>
        public static void AddTo(string scene)
        {
            if (!Variants.ContainsKey(scene)) return;
            var floor = Floor();
            var lighting = Lighting(scene, floor);
            Probes(scene == "Lab", floor, lighting);
            if (scene == "Lab") LabTools(floor);
            if (scene == "Yard") Marker(floor);
        }

        /// <summary>A point on the lowest walkable level, offset from the middle of the floor.</summary>
        static Vector3 Ground(Bounds floor, Vector3 offset) { return new Vector3(floor.center.x + offset.x, floor.min.y, floor.center.z + offset.z); }

        /// <summary>The box around the walkable triangles.</summary>
        static Bounds Floor()
        {
            var v = NavMesh.CalculateTriangulation().vertices;
            var b = new Bounds(v[0], Vector3.zero);
            foreach (var p in v) b.Encapsulate(p);
            return b;
        }

        /// <summary>
        /// The level's Lightmap_Controller gets its variants: under its LightRoot a child named after each variant that
        /// the level lacks, hidden, with a "Lamp" (the level's own "Regular" lights are the first variant's), and a blank
        /// lightmap and skybox each; the scene's lighting is the first variant's.
        /// </summary>
        static Lightmap_Controller Lighting(string scene, Bounds floor)
        {
            var c = Object.FindObjectOfType<Lightmap_Controller>();
            var types = Variants[scene];
            for (int i = 0; i < types.Length; i++)
            {
                string name = scene + types[i];
                if (c.LightRoot.transform.Find(types[i].ToString()) == null)
                {
                    var lamp = Ui.Node("Lamp", Ui.Node(types[i].ToString(), c.LightRoot.transform, false).transform, true, typeof(Light));
                    lamp.transform.position = Ground(floor, Vector3.Scale(floor.extents * 0.8f, LampSpots[i])) + Vector3.up * 3f;
                }
                c.Lightmaps.Add(new Lightmap_Controller.LightmapSet
                {
                    LightmapType = types[i],
                    Skybox = new Material(Shader.Find("Skybox/6 Sided")) { name = name + "Sky" },
                    IntensityLightmap = new Texture2D(1, 1) { name = name + "_Intensity" },
                    DirectionLightmap = new Texture2D(1, 1) { name = name + "_Direction" },
                });
            }
            LightmapSettings.lightmaps = new[] { new LightmapData { lightmapFar = c.Lightmaps[0].IntensityLightmap, lightmapNear = c.Lightmaps[0].DirectionLightmap } };
            RenderSettings.skybox = c.Lightmaps[0].Skybox;
            return c;
        }

        /// <summary>
        /// "LightProbes": the generator (from the navmesh indoors, a grid over the floor outdoors) a little off the floor's
        /// centre, its box (disabled: only its size counts) around the floor; its probes generated and baked with the
        /// first variant, as the editor saved them.
        /// </summary>
        static void Probes(bool indoor, Bounds floor, Lightmap_Controller lighting)
        {
            var go = Ui.Node("LightProbes", null, true, typeof(LightProbeFromNavmesh));
            go.transform.position = Ground(floor, new Vector3(3f, 0f, 2f));
            var box = go.GetComponent<BoxCollider>();
            box.enabled = false;
            box.center = Ground(floor, Vector3.zero) + Vector3.up * 1.5f - go.transform.position;
            box.size = new Vector3(floor.size.x, 3f, floor.size.z);
            var generator = go.GetComponent<LightProbeFromNavmesh>();
            generator.GeneratorType = indoor ? LightProbeFromNavmesh._GenerationType.Indoor : LightProbeFromNavmesh._GenerationType.Outdoor;
            generator.Generate();
            var positions = go.GetComponent<LightProbeGroup>().probePositions.Select(go.transform.TransformPoint).ToArray();
            LightmapSettings.lightProbes = new LightProbes(positions);
            LightmapSettings.lightProbes.bakedProbes = Bake(positions, lighting, lighting.Lightmaps[0].LightmapType);
        }

        /// <summary>
        /// What a bake of one variant leaves in each probe: its ambient light plus each of its lamps' light, falling with
        /// the square of the distance (the constant term of the spherical harmonics only).
        /// </summary>
        public static SphericalHarmonicsL2[] Bake(Vector3[] positions, Lightmap_Controller lighting, LightmapType type)
        {
            var lamps = lighting.LightRoot.transform.Find(type.ToString()).GetComponentsInChildren<Light>(true);
            return positions.Select(p =>
            {
                var light = Colours[type][0];
                foreach (var lamp in lamps) light += Colours[type][1] / (1f + (lamp.transform.position - p).sqrMagnitude);
                var sh = new SphericalHarmonicsL2();
                sh[0, 0] = light.r;
                sh[1, 0] = light.g;
                sh[2, 0] = light.b;
                return sh;
            }).ToArray();
        }

        /// <summary>
        /// The Lab's far wall: "Whiteboard" (a box collider and a one-sided quad with EdgeTest) with "Decal" a metre in
        /// front of it, facing away (DecalPlacer casts backwards); "Dummy" in a corner, with its pelvis and ankle bones and
        /// their blob shadows (CharacterShadows, set up on Awake).
        /// </summary>
        static void LabTools(Bounds floor)
        {
            var board = Ui.Node("Whiteboard", null, true, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(EdgeTest));
            board.transform.position = new Vector3(floor.center.x, floor.min.y + 1.5f, floor.max.z - 0.2f);
            board.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.05f);
            board.GetComponent<MeshFilter>().sharedMesh = new Mesh
            {
                name = "Whiteboard",
                vertices = new[] { new Vector3(-1, -0.5f, -0.025f), new Vector3(1, -0.5f, -0.025f), new Vector3(1, 0.5f, -0.025f), new Vector3(-1, 0.5f, -0.025f) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 },
            };
            var decal = Ui.Node("Decal", null, true, typeof(DecalPlacer));
            decal.transform.position = board.transform.position + new Vector3(0.3f, 0.2f, -1f);
            decal.transform.rotation = Quaternion.Euler(0f, 180f, 0f);

            var dummy = Ui.Node("Dummy", null);
            dummy.transform.position = floor.min + new Vector3(1.5f, 0f, 1.5f);
            var hips = Ui.Node("root hips", dummy.transform);
            hips.transform.localPosition = Vector3.up;
            Ui.Node("left ankle", hips.transform).transform.localPosition = new Vector3(-0.15f, -0.9f, 0f);
            Ui.Node("right ankle", hips.transform).transform.localPosition = new Vector3(0.15f, -0.9f, 0f);
            foreach (var shadow in new[] { "Pelvis Shadow", "Left Shadow", "Right Shadow" }) Ui.Node(shadow, dummy.transform);
            dummy.AddComponent<CharacterShadows>().InitAtAwake = true;
        }

        /// <summary>
        /// The Yard's "Crate", an interaction target not usable yet (no trigger: the player cannot reach it), with its
        /// "Marker" billboard above it.
        /// </summary>
        static void Marker(Bounds floor)
        {
            var crate = Ui.Node("Crate", null);
            crate.transform.position = Ground(floor, new Vector3(2f, 0f, 4f));
            var target = crate.AddComponent<InteractionTarget_SendMessage>();
            target.InteractableByDefault = false;
            target.SelfDestruct = false;
            var marker = Ui.Node("Marker", crate.transform, true, typeof(MeshRenderer));
            marker.transform.localPosition = Vector3.up * 1.5f;
            marker.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Marker")) { name = "Marker" };
            marker.AddComponent<Billboard>();
        }

        /// <summary>
        /// Writes this part's data files (Host --make-data): each level's probe data per lighting variant, "&lt;Scene&gt;&lt;Type&gt;"
        /// (BinaryLightProbes, plain), as Lightmap_Controller reads them: the level is loaded and each variant baked on
        /// its probes.
        /// </summary>
        public static void WriteData()
        {
            foreach (var level in Variants)
            {
                SceneManager.LoadScene(level.Key);
                StandIn.Step(1);
                var lighting = Object.FindObjectOfType<Lightmap_Controller>();
                var positions = LightmapSettings.lightProbes.positions;
                foreach (var type in level.Value)
                {
                    var values = Serializer.SerializeSH(Bake(positions, lighting, type));
                    BinarySerializer.SerializeToResources(new BinaryLightProbes { ProbesValues = values, ProbesCount = positions.Length }, level.Key + type, true);
                }
            }
        }

        internal static readonly string[] Texts = { };
    }
}
