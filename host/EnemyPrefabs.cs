using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// The zombie prefabs under Resources "New2" and the zombie objects of the level scenes: spawn points, a horde area
    /// and, in the Lab, a civilian, a barricade and a corpse.
    /// </summary>
    public static class EnemyPrefabs
    {
        /// <summary>The keywords the Spawn*Zombie script steps look pools up by: one prefab each.</summary>
        static readonly string[] Categories = { "Doctor", "Worker", "Office", "Homeless", "Military", "Civiliian", "Police" };

        /// <summary>
        /// Spawn points under "SpawnPoints": 1 to 3 behind the block as seen from the start, 4 to 6 in the open (5 next
        /// to the Lab's civilian, 6 inside its corpse's reach, 4 inside its barricade's).
        /// </summary>
        static readonly Vector3[] Points =
        {
            new Vector3(10f, 0f, 17f), new Vector3(13.5f, 0f, 17.5f), new Vector3(17f, 0f, 17f),
            new Vector3(-15f, 0f, 15f), new Vector3(-15f, 0f, -5f), new Vector3(15f, 0f, -5f),
        };

        /// <summary>The horde area's points, behind the block too.</summary>
        static readonly Vector3[] MobPoints = { new Vector3(8f, 0f, 18f), new Vector3(12f, 0f, 18.5f) };

        /// <summary>How near the player comes before a point offers itself: the whole 40 m yard.</summary>
        public const float PointRadius = 40f;

        /// <summary>Registers the zombie prefabs, saved inactive and unregistered with NewAI (NewAIid -1).</summary>
        public static void Register()
        {
            var sounds = new[] { "zombie_idle1", "zombie_rage1", "zombie_death1" }.Select(n => Assets.Clip(n, 1f)).ToList();
            var states = new Dictionary<string, AnimationClip>
            {
                { "Idle", Clip("Idle", 2f, true, "PlayRandomIdle") }, { "Walk", Clip("Walk", 1f, true) }, { "Run", Clip("Run", 0.8f, true) },
                { "Attack", Clip("Attack", 1f, true, "PlayRandomRage") }, { "Eat", Clip("Eat", 2f, true) }, { "Fall", Clip("Fall", 1f, false) },
                { "Crawl", Clip("Crawl", 1.5f, true) }, { "Death", Clip("Death", 1f, false, "PlayRandomDeath") },
            };
            using (StandIn.AssetScope())
                foreach (var category in Categories)
                {
                    var zombie = Zombie("Zombie_" + category + (category == "Office" ? "_Female" : ""), sounds, states);
                    StandIn.RegisterResource("New2/" + zombie.name, zombie);
                }
        }

        static AnimationClip Clip(string name, float length, bool loop, string sound = null)
        {
            var clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
            if (sound != null) clip.AddEvent(new AnimationEvent { functionName = sound, time = 0.1f });
            return clip;
        }

        /// <summary>
        /// A zombie: the root (tag Enemy, Ignore Raycast so shots reach the parts) with its agent, navigation, animator,
        /// sounds, shadows and body capsule; the skeleton whose bones carry the hit zones on layer 11; two skinned
        /// meshes, the blob shadows and the radar mark. A "Female" one has hair.
        /// </summary>
        static GameObject Zombie(string name, List<AudioClip> sounds, Dictionary<string, AnimationClip> states)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.tag = "Enemy";
            go.layer = 2;
            var agent = go.AddComponent<AI_Agent_Enemy>();
            agent.NewAIid = -1;
            agent.FireSparks = WeaponPrefabs.Material("FireSparks");
            agent.ZombieMaterials = new List<Material>();
            var body = go.AddComponent<CapsuleCollider>();
            body.center = new Vector3(0f, 0.9f, 0f);
            body.height = 1.8f;
            body.radius = 0.3f;
            body.isTrigger = true;
            go.AddComponent<NavMeshAgent>().angularSpeed = 360f;
            var animator = go.AddComponent<Animator>();
            foreach (var state in states) animator.AddState(state.Key, state.Value);
            go.AddComponent<AudioPlayer>().Clips = sounds.ToList();
            var shadows = go.AddComponent<CharacterShadows>();
            shadows.PelvisKey = "Hips";
            shadows.LeftLegKey = "LeftUpLeg";
            shadows.RightLegKey = "RightUpLeg";

            var hips = Bone("Hips", Bone("Reference", Bone("master", go.transform, 0f, 0f, 0f), 0f, 0f, 0f), 0f, 0.95f, 0f);
            Part<Zombie_Pelvis>(hips, Vector3.zero, new Vector3(0.36f, 0.2f, 0.24f));
            foreach (var side in new[] { -1f, 1f })
            {
                var leg = Part<Zombie_Leg>(Bone(side < 0 ? "LeftUpLeg" : "RightUpLeg", hips, 0.12f * side, -0.05f, 0f), new Vector3(0f, -0.45f, 0f), new Vector3(0.16f, 0.9f, 0.16f));
                leg.ShootOffEffect = WeaponPrefabs.Material("Stump");
                leg.Blow = WeaponPrefabs.Material("Gore");
            }
            var spine1 = Bone("Spine1", Bone("Spine", hips, 0f, 0.1f, 0f), 0f, 0.15f, 0f);
            Part<Zombie_Body>(spine1, new Vector3(0f, 0.1f, 0f), new Vector3(0.4f, 0.45f, 0.24f)).Blow = WeaponPrefabs.Material("Gore");
            var spine2 = Bone("Spine2", spine1, 0f, 0.15f, 0f);
            foreach (var side in new[] { -1f, 1f })
            {
                var arm = Part<Zombie_Arm>(Bone(side < 0 ? "LeftArm" : "RightArm", spine2, 0.25f * side, 0.05f, 0f), new Vector3(0f, -0.28f, 0f), new Vector3(0.12f, 0.56f, 0.12f));
                arm.ShootOffEffect = WeaponPrefabs.Material("Stump");
                arm.Blow = WeaponPrefabs.Material("Gore");
            }
            var head = Bone("Head", Bone("Neck", spine2, 0f, 0.12f, 0f), 0f, 0.1f, 0f);
            var headZone = head.gameObject.AddComponent<Zombie_Head>();
            headZone.HeadBlowEffect = WeaponPrefabs.Material("HeadBlow");
            headZone.ShootOffEffect = WeaponPrefabs.Material("Stump");
            Zone(head.gameObject.AddComponent<SphereCollider>());
            head.GetComponent<SphereCollider>().center = new Vector3(0f, 0.08f, 0f);
            head.GetComponent<SphereCollider>().radius = 0.12f;
            if (name.Contains("Female"))
            {
                var hairs = Bone("Hairs", head, 0f, 0.1f, 0f);
                for (int i = 1; i <= 3; i++)
                    Bone("Hair_" + i, hairs, 0f, 0f, 0f).gameObject.AddComponent<MeshRenderer>().sharedMaterial = Material("Hair");
            }

            foreach (var mesh in new[] { "Skin", "Clothes" })
            {
                var skin = Node(mesh, go.transform).AddComponent<SkinnedMeshRenderer>();
                skin.rootBone = hips;
                skin.sharedMaterial = Material("Zombie_" + mesh);
            }
            foreach (var shadow in new[] { "Pelvis Shadow", "Left Shadow", "Right Shadow" })
                Node(shadow, go.transform).AddComponent<MeshRenderer>().sharedMaterial = Material("Shadow");
            var mark = Node("RadarMark", go.transform, true, typeof(MeshRenderer));
            mark.GetComponent<MeshRenderer>().sharedMaterial = Material("RadarMark");
            mark.AddComponent<RadarMark>();
            return go;
        }

        static Transform Bone(string name, Transform parent, float x, float y, float z)
        {
            var t = Node(name, parent).transform;
            t.localPosition = new Vector3(x, y, z);
            return t;
        }

        /// <summary>A hit zone on a bone: the damager and a flesh box collider.</summary>
        static T Part<T>(Transform bone, Vector3 center, Vector3 size) where T : Zombie_Damager
        {
            var box = bone.gameObject.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            Zone(box);
            return bone.gameObject.AddComponent<T>();
        }

        /// <summary>Layer 11 and the Enemy tag (arrows and grenades hit parts by tag), with the flesh hit effect.</summary>
        static void Zone(Collider collider)
        {
            collider.gameObject.layer = 11;
            collider.gameObject.tag = "Enemy";
            collider.sharedMaterial = WeaponPrefabs.Material("Flesh");
        }

        static Material Material(string name)
        {
            return new Material(Shader.Find("Standard")) { name = name };
        }

        /// <summary>
        /// Adds the zombie objects to a level scene: "SpawnPoints" (with the AIDirector on story levels; in the arena
        /// every point may spawn 3) holding SpawnPoint1..6, the horde area "SpawnArea" holding MobPoint1..2, and in the
        /// Lab the "Civilian", the "Barricade" and the "Corpse".
        /// </summary>
        public static void AddTo(string scene)
        {
            bool story = scene != "Yard";
            var points = Node("SpawnPoints", null);
            if (story) points.AddComponent<AIDirector>();
            var area = Node("SpawnArea", null, true, typeof(SpawnArea));
            var start = GameObject.Find("StartPoint").transform.position;
            float far = Points.Concat(MobPoints).Max(p => (p - start).sqrMagnitude);
            for (int i = 0; i < Points.Length + MobPoints.Length; i++)
            {
                bool mob = i >= Points.Length;
                var point = Node(mob ? "MobPoint" + (i - Points.Length + 1) : "SpawnPoint" + (i + 1), mob ? area.transform : points.transform, true, typeof(SpawnPoint));
                point.tag = "SpawnPoint";
                point.layer = 2;
                point.transform.position = mob ? MobPoints[i - Points.Length] : Points[i];
                var sphere = point.GetComponent<SphereCollider>();
                sphere.isTrigger = true;
                sphere.radius = PointRadius;
                var spawn = point.GetComponent<SpawnPoint>();
                // As LightProbeFromNavmesh writes it: the squared path length from the start, over the largest.
                spawn.DistanceFromStart = (point.transform.position - start).sqrMagnitude / far;
                if (!story)
                {
                    spawn.Hardness = 1f;
                    spawn.spawnlimit = 3;
                }
            }
            if (scene == "Lab")
            {
                Civilian(new Vector3(-15f, 0f, -2f));
                Barricade(new Vector3(-15f, 0f, 13f));
                Corpse(new Vector3(15f, 0f, -7f));
            }
        }

        /// <summary>
        /// A civilian standing near SpawnPoint5: zombies hunt it, one bite kills it, and then its eat sphere (wide enough
        /// for the zombie biting it) lets zombies eat its root bone.
        /// </summary>
        static void Civilian(Vector3 position)
        {
            var go = Node("Civilian", null);
            go.layer = 2;
            go.transform.position = position;
            var eat = go.AddComponent<SphereCollider>();
            eat.isTrigger = true;
            eat.radius = 5f;
            eat.center = new Vector3(0f, 1f, 0f);
            eat.enabled = false;
            go.AddComponent<NavMeshAgent>();
            var hips = Bone("Hips", go.transform, 0f, 1f, 0f);
            var skin = Node("Body", go.transform).AddComponent<SkinnedMeshRenderer>();
            skin.rootBone = hips;
            skin.sharedMaterial = Material("Civilian");
            go.AddComponent<AI_Agent_Neutral>();
        }

        /// <summary>
        /// A barricade in front of SpawnPoint4: its trigger turns the zombies entering it onto it, and its meshes show
        /// its state (Full, Half, Destroyed).
        /// </summary>
        static void Barricade(Vector3 position)
        {
            var go = Node("Barricade", null);
            go.layer = 2;
            go.transform.position = position;
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0f, 1.5f, 0f);
            trigger.size = new Vector3(6f, 3f, 6f);
            BarricadeParts(go);
        }

        /// <summary>What makes an object with a trigger a barricade: the interaction, its state meshes and its AI side.</summary>
        internal static void BarricadeParts(GameObject go)
        {
            var target = go.AddComponent<InteractionTarget_Barricade>();
            target.TimeToFill = 2f;
            target.Full = Node("Full", go.transform, true, typeof(MeshRenderer));
            target.Half = Node("Half", go.transform, false, typeof(MeshRenderer));
            target.Destroyed = Node("Destroyed", go.transform, false, typeof(MeshRenderer));
            go.AddComponent<AI_Agent_Barricade>();
        }

        /// <summary>A corpse whose trigger (SpawnPoint6 lies in it) sends the zombies entering it to eat.</summary>
        static void Corpse(Vector3 position)
        {
            var go = Node("Corpse", null, true, typeof(MeshRenderer), typeof(EatTarget));
            go.layer = 2;
            go.transform.position = position;
            go.GetComponent<MeshRenderer>().sharedMaterial = Material("Corpse");
            var trigger = go.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(6f, 2f, 6f);
        }

        /// <summary>Writes this part's data files (Host --make-data): none.</summary>
        public static void WriteData()
        {
        }

        /// <summary>The barricade's prompts (InteractionManager localizes the description).</summary>
        internal static readonly string[] Texts = { "Destroy", "Destroy the barricade", "Construct", "Build the barricade" };
    }
}
