using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using static Host.Ui;
using Actor = Dialogue.Actors;
using M = ScriptEditor.Methods;

namespace Host
{
    /// <summary>
    /// Level scripts and the objects their steps name in the level scenes. Each level's script starts with
    /// steps that change nothing the player sees and then waits for the player's first use of something (the Lab's
    /// terminal, the Street's lift, the Yard's start post), so a level nobody plays through stays as its scene built it.
    /// </summary>
    public static class ScriptScene
    {
        /// <summary>
        /// The Lab: use the terminal, hear the doctor, wait for the door to be unlocked, go through it, find the assistant,
        /// clear three zombies, then reach the exit once the power is back.
        /// </summary>
        internal static readonly (M, string)[] Lab =
        {
            (M.Comment, "The Lab: the door stays locked until the doctor opens it"),
            (M.LockDoor, "LabDoor"), (M.WaitForAction, ""), (M.SwitchToLM, "Emergency"), (M.PlayLoop, "Alarm"),
            (M.ShowDialogue, "0"), (M.ShowDialogue, "1"), (M.StopLoop, "Alarm"), (M.LookAtAndBack, "LabDoor"),
            (M.UnlockDoor, "LabDoor"), (M.ShowInteractTip, ""), (M.Checkpoint1, "Checkpoint1"), (M.GoTo, "LabExit"),
            (M.TakeMedkits, "1"), (M.TakeGrenades, "2"), (M.GoToAIAgent, "Civilian"), (M.Kill, "Civilian"),
            (M.ShowDialogue, "2"), (M.Checkpoint2, "Checkpoint2"), (M.ShowFireTip, ""), (M.StartSpawn, ""),
            (M.SetFragGoal, "3"), (M.StopSpawn, ""), (M.SwitchToLM, "Regular"), (M.HideObject, "Sparks"),
            (M.ShowObject, "ExitSign"), (M.GoToHidden, "ExitSign"), (M.EndOfLevel, ""),
        };

        /// <summary>
        /// The Street: call the lift and ride it up, survive the first zombies, drop the container on the big one, then
        /// the gate opens to the exit.
        /// </summary>
        internal static readonly (M, string)[] Street =
        {
            (M.Comment, "The Street: the lift brings the player up"),
            (M.DisableInteraction, "Container"), (M.WaitForAction, ""), (M.WaitForTimer, "3"), (M.GoTo, "LiftCabin"),
            (M.TeleportPlayerTo, "StreetStart"), (M.RotatePlayerAs, "StreetStart"), (M.SwitchToLM, "Evening"),
            (M.ShowDialogue, "0"), (M.LookAtSlow, "Gate"), (M.TakeBatteries, "2"), (M.InfinityFlashlight, ""),
            (M.TakeHeavyAmmo, "1"), (M.ShowSilenceTip, ""), (M.Checkpoint1, "StreetCheckpoint1"), (M.StartSpawn, ""),
            (M.SetTimerGoal, "10"), (M.StopSpawn, ""), (M.Checkpoint2, "StreetCheckpoint2"), (M.ShowDialogue, "1"),
            (M.ShowObject, "Boss"), (M.LookAtSlowAndBack, "Boss"), (M.EnableInteraction, "Container"),
            (M.WaitForAction, ""), (M.DisableInteraction, "Container"), (M.SetShakeAmplitude, "0.5"),
            (M.Explode, "Tanker"), (M.Shake, "2"), (M.DestroyObject, "Tanker"), (M.Checkpoint3, "StreetCheckpoint3"),
            (M.StartShake, ""), (M.WaitForTimer, "1"), (M.StopShake, ""), (M.Interact, "Gate"), (M.LookAt, "Gate"),
            (M.GoTo, "StreetExit"), (M.EndOfLevel, ""),
        };

        /// <summary>The Yard (arena): a kill wave, then hordes in arena mode and a survival wave.</summary>
        internal static readonly (M, string)[] Yard =
        {
            (M.Comment, "The Yard: waves start from the post"),
            (M.SwitchToRandomLM, ""), (M.ResetPlayerItems, ""), (M.InifinityAmmo, ""), (M.EnableMob, ""),
            (M.WaitForAction, ""), (M.SetFragGoal, "5"), (M.ArenaOn, "30"), (M.SpawnMob, "SpawnArea"),
            (M.SetTimerGoal, "30"), (M.ArenaOff, ""), (M.DisableMob, ""), (M.StopSpawn, ""), (M.EndOfLevel, ""),
        };

        static readonly Dictionary<string, (M, string)[]> Scripts = new Dictionary<string, (M, string)[]> { { "Lab", Lab }, { "Street", Street }, { "Yard", Yard } };

        static readonly Dictionary<string, (Actor, string)[]> Dialogues = new Dictionary<string, (Actor, string)[]>
        {
            { "Lab", new[] { (Actor.DrHiggs, "<LabHiggs>"), (Actor.SarahClean, "<LabSarah1>"), (Actor.SarahDirtAgressive, "<LabSarah2>") } },
            { "Street", new[] { (Actor.KobyParker, "<StreetKoby>"), (Actor.BrianJones, "<StreetBrian>") } },
            { "Yard", new (Actor, string)[0] },
        };

        static AudioClip s_Bell, s_AlarmIntro, s_AlarmLoop, s_AlarmOut, s_DoorMove, s_DoorStop;
        static AnimationClip s_Idle, s_Death;
        static Material s_Locked, s_Unlocked, s_Wait, s_Mark, s_Marker;

        /// <summary>The clips, materials and the boss's animations the scenes below use (once per process).</summary>
        public static void Register()
        {
            s_Bell = Assets.Clip("Bell", 1f);
            s_AlarmIntro = Assets.Clip("AlarmIntro", 1f);
            s_AlarmLoop = Assets.Clip("AlarmLoop", 2f);
            s_AlarmOut = Assets.Clip("AlarmOut", 1f);
            s_DoorMove = Assets.Clip("DoorMove", 1f);
            s_DoorStop = Assets.Clip("DoorStop", 0.5f);
            s_Idle = new AnimationClip { name = "Idle", length = 2f, wrapMode = WrapMode.Loop };
            s_Death = new AnimationClip { name = "Death1", length = 2f, wrapMode = WrapMode.Once };
            s_Locked = Material("DoorLocked");
            s_Unlocked = Material("DoorUnlocked");
            s_Wait = Material("DoorWait");
            s_Mark = new Material(Shader.Find("Unlit/Transparent")) { name = "RadarMark" };
            s_Marker = new Material(Shader.Find("Unlit/Marker")) { name = "Marker" };
        }

        static Material Material(string name) { return new Material(Shader.Find("Standard")) { name = name }; }

        /// <summary>
        /// The level's script targets: "_Interaction" holds what the script hides, "05_Interaction" (inactive children)
        /// what it shows; points are where the player is sent, placed or resumed.
        /// </summary>
        public static void AddTo(string scene)
        {
            var hides = Node("_Interaction", null).transform;
            var shows = Node("05_Interaction", null).transform;
            if (scene == "Lab")
            {
                Usable("Terminal", new Vector3(4f, 0f, -14f), "<UseTerminal>");
                var alarm = Node("Alarm", null).AddComponent<AudioLoopPlayer>();
                alarm.transform.position = new Vector3(0f, 3f, -10f);
                alarm.Intro = s_AlarmIntro;
                alarm.Loop = s_AlarmLoop;
                alarm.Outtro = s_AlarmOut;
                alarm.PlayOuttro = alarm.LoopForewer = true;
                alarm.MixerLayer = Resources.FindObjectsOfTypeAll<AudioMixerGroup>().First(g => g.name == "Effects");
                Door("LabDoor", new Vector3(0f, 0f, -5f), false, 0f, new Vector3(2.2f, 1.5f, 0f));
                Node("Sparks", hides, true, typeof(ParticleSystem)).transform.position = new Vector3(1.5f, 2.5f, -5f);
                Point("Checkpoint1", new Vector3(0f, 1f, -8f));
                Point("LabExit", new Vector3(0f, 1f, 0f));
                Point("Checkpoint2", new Vector3(-12f, 1f, -2f));
                Node("ExitSign", shows, false, typeof(MeshRenderer)).transform.position = new Vector3(0f, 1f, 17f);
            }
            else if (scene == "Street")
            {
                Door("Lift", new Vector3(6f, 0f, -15f), false, 3f, new Vector3(0f, 4.5f, 0f));
                Point("LiftCabin", new Vector3(7.5f, 1f, -15f));
                Point("StreetStart", new Vector3(0f, 1f, 5f)).transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                Point("StreetCheckpoint1", new Vector3(0f, 1f, 5f));
                Point("StreetCheckpoint2", new Vector3(-4f, 1f, 6f));
                Point("StreetCheckpoint3", new Vector3(0f, 1f, 8f));
                Boss(shows);
                Point("Tanker", new Vector3(12f, 1f, -5f)).AddComponent<MeshRenderer>();
                Door("Gate", new Vector3(0f, 0f, 12f), true, 0f, new Vector3(3f, 1.5f, 0f));
                Point("StreetExit", new Vector3(0f, 1f, 16f));
            }
            else if (scene == "Yard")
            {
                Usable("StartPost", new Vector3(4f, 0f, -14f), "<StartWaves>");
                Barricade(new Vector3(-8f, 0f, -14f));
            }
        }

        static GameObject Point(string name, Vector3 position)
        {
            var go = Node(name, null);
            go.transform.position = position;
            return go;
        }

        /// <summary>The trigger (layer 2) in which the player is offered a target, with the target's radar mark and marker.</summary>
        static GameObject Target(string name, Vector3 position, Vector3 size)
        {
            var go = Point(name, position);
            go.layer = 2;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0f, size.y / 2f, 0f);
            var mark = Node("RadarMark", go.transform, true, typeof(MeshRenderer));
            mark.GetComponent<MeshRenderer>().sharedMaterial = s_Mark;
            mark.AddComponent<RadarMark>();
            var marker = Node("Marker", go.transform, true, typeof(MeshRenderer));
            marker.transform.localPosition = Vector3.up * 2f;
            marker.GetComponent<MeshRenderer>().sharedMaterial = s_Marker;
            marker.AddComponent<Billboard>();
            return go;
        }

        /// <summary>A scripted interactable: held for a second, it rings and moves the script on, then goes.</summary>
        static void Usable(string name, Vector3 position, string text)
        {
            var target = Target(name, position, new Vector3(3f, 2f, 3f)).AddComponent<InteractionTarget_SendMessage>();
            target.text = text;
            target.TimeToFill = 1f;
            target.InteractSound = s_Bell;
        }

        /// <summary>
        /// A door (or, with a call delay, a lift) whose leaf slides to the open position; its button shows the lock
        /// state. The NavMeshObstacle blocks the way while it is not fully open.
        /// </summary>
        static void Door(string name, Vector3 position, bool locked, float callDelay, Vector3 open)
        {
            var go = Target(name, position, new Vector3(4f, 3f, 4f));
            go.AddComponent<NavMeshObstacle>();
            go.AddComponent<OcclusionPortal>();
            var leaf = Node("Leaf", go.transform, true, typeof(MeshRenderer));
            leaf.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 0.2f);
            var door = go.AddComponent<InteractionTarget_Door>();
            Set(door, "_isLocked", locked);
            door.CallDelay = callDelay;
            door.Buttons = new[] { Node("Button", go.transform, true, typeof(MeshRenderer)).GetComponent<MeshRenderer>() };
            door.Locked = s_Locked;
            door.Unlocked = s_Unlocked;
            door.Wait = s_Wait;
            door.MoveSound = s_DoorMove;
            door.StopSound = s_DoorStop;
            door.MovingObjects = new[] { leaf.transform };
            door.MovingObjectsClosed = new[] { new Vector3(0f, 1.5f, 0f) };
            door.MovingObjectsOpen = new[] { open };
            door.RotatingObjects = new Transform[0];
            door.RotatingObjectsClosed = door.RotatingObjectsOpen = new Vector3[0];
        }

        /// <summary>
        /// The big zombie (shown by the script) under a container hanging 6 m up; standing below it offers the drop,
        /// which lets the container fall and plays the boss's death.
        /// </summary>
        static void Boss(Transform shows)
        {
            var boss = Node("Boss", shows, false);
            boss.transform.position = new Vector3(-8f, 0f, 10f);
            var box = boss.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 1f);
            box.center = new Vector3(0f, 1f, 0f);
            var animator = boss.AddComponent<Animator>();
            animator.AddState("Base.Idle", s_Idle);
            animator.AddState("Base.Death1", s_Death);

            var container = Point("Container", new Vector3(-8f, 6f, 10f));
            container.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            container.AddComponent<Rigidbody>().isKinematic = true;
            var reach = Node("Reach", container.transform);
            reach.layer = 2;
            reach.transform.localPosition = new Vector3(0f, -4.5f, 0f);
            var trigger = reach.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(4f, 3f, 4f);
            var drop = container.AddComponent<InteractionTarget_PhysicsControl>();
            drop.BossAnimator = animator;
            drop.text = "<DropContainer>";
            drop.TimeToFill = 1f;
            drop.InteractSound = s_Bell;
        }

        /// <summary>The Yard's barricade: down at the start of an arena, so the player can build it (and pull it down).</summary>
        static void Barricade(Vector3 position)
        {
            EnemyPrefabs.BarricadeParts(Target("YardBarricade", position, new Vector3(4f, 3f, 4f)));
        }

        /// <summary>Writes each level's script (BinaryData/Lab, Street, Yard), encrypted as ScriptEditor reads it.</summary>
        public static void WriteData()
        {
            foreach (var level in Scripts)
            {
                var script = new BinaryGameScript();
                script.Script.AddRange(level.Value.Select(s => new ScriptEditor.Script { methodname = s.Item1, parameters = s.Item2 }));
                script.Dialogues.AddRange(Dialogues[level.Key].Select(d => new ScriptEditor.DialogueEntry { actor = d.Item1, Text = d.Item2 }));
                BinarySerializer.SerializeToResources(script, level.Key);
            }
        }

        internal static readonly string[] Texts =
        {
            "<UseTerminal>", "Use the terminal", "<StartWaves>", "Start the waves", "<DropContainer>", "Drop the container",
            "Open", "Open the door", "Close", "Close the door", "Call", "Call the lift",
            "<LabHiggs>", "Sarah, can you hear me? The emergency power is back, well done. The containment failed an hour ago and the east wing is overrun, so I sealed every door on this floor. Stay where you are until I unlock the door for you. When it opens, head out and find my assistant, he was last seen near the west stairs.",
            "<LabSarah1>", "Understood, doctor. I can hear them scratching at the walls.",
            "<LabSarah2>", "They got him. I am not waiting here to be next.",
            "<StreetKoby>", "Sarah, this is Koby. The street is crawling with them, keep to the lights and stay quiet.",
            "<StreetBrian>", "See the big one by the crane? Drop that container on it.",
            "<Checkpoint>", "Checkpoint", "<Kill>", "Kill", "<zombies>", "zombies", "<Survive>", "Survive", "<Seconds>", "seconds",
            "<Wave>", "Wave", "<KillRest>", "Kill the rest of them", "<Prepare>", "Get ready for the next wave",
            "<0STAR>", "Try again", "<1STAR>", "Survived", "<2STAR>", "Well done", "<3STAR>", "Untouched",
            "<Level>", "Level", "<Reached>", "reached", "<XPBefore>", "XP to the next level",
            "<TipInteract>", "Stand near something you can use and hold the hand button.", "<TipSilence>", "A silencer keeps the zombies from hearing you.",
            "<TipMedkit>", "Use a medkit when you are hurt.", "<TipGrenade>", "Throw a grenade at a crowd.", "<TipFlashlight>", "Switch the flashlight on in the dark.",
        };
    }
}
