using UnityEngine;
using static Host.Ui;

namespace Host
{
    /// <summary>Level scenes (story and arena) and the _MainGameplay scene with the player rig and HUD.</summary>
    public static class LevelScenes
    {
        /// <summary>Registers this part's scenes and assets (once per process): the levels after MainMenu, then _MainGameplay.</summary>
        public static void Register()
        {
            Gameplay.Register();
            foreach (var name in new[] { "Lab", "Street", "Yard" })
                StandIn.RegisterScene(name, () => BuildLevel(name));
            StandIn.RegisterScene("_MainGameplay", Gameplay.Build);
        }

        /// <summary>
        /// A level scene: a walled 40 m yard with a 4 m block to climb or fall from, the loader whose pose is the
        /// player's spawn, the menu camera shown until the level is ready, the start point, the blackout the level
        /// script lifts, and the scene's script and lighting controllers; then what the other parts put in it.
        /// </summary>
        static void BuildLevel(string name)
        {
            NavMesh.ClearWalkable();
            Box("Floor", new Vector3(0f, -0.1f, 0f), new Vector3(40f, 0.2f, 40f));
            Walkable(0f, -20f, -20f, 20f, 20f);
            for (int i = 0; i < 4; i++)
            {
                var side = Quaternion.Euler(0f, 90f * i, 0f);
                var wall = Box("Wall" + i, side * new Vector3(0f, 1.5f, 20.2f), new Vector3(40.8f, 3f, 0.4f));
                wall.transform.rotation = side;
            }
            Box("Block", new Vector3(10f, 2f, 10f), new Vector3(6f, 4f, 6f));
            Walkable(4f, 7f, 7f, 13f, 13f);

            var loader = Node("LoadGameplay", null, true, typeof(Camera), typeof(LoadGameplayComponent));
            loader.transform.position = new Vector3(0f, 1f, -15f);
            var start = Node("StartPoint", null);
            start.tag = "StartPoint";
            start.transform.position = new Vector3(0f, 0f, -15f);
            var menuCamera = Node("MenuCamera", null, true, typeof(Camera));
            menuCamera.transform.position = new Vector3(0f, 10f, -25f);
            var lights = Node("Lights", null);
            Node("Regular", lights.transform, true, typeof(Light));
            Add<Lightmap_Controller>(Node("Lightmap_Controller", null)).LightRoot = lights;
            Node("ScriptEditor", null, true, typeof(ScriptEditor));
            Img("Blackout", Panel("LevelUI", null).transform).color = Color.black;

            WeaponPrefabs.AddTo(name);
            EnemyPrefabs.AddTo(name);
            ScriptScene.AddTo(name);
            ToolScene.AddTo(name);
        }

        static GameObject Box(string name, Vector3 position, Vector3 size)
        {
            var go = Node(name, null);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>A flat walkable rectangle at height y for the navigation stand-in, as the bake marks it.</summary>
        static void Walkable(float y, float x0, float z0, float x1, float z1)
        {
            NavMesh.AddWalkable(new[] { new Vector3(x0, y, z0), new Vector3(x0, y, z1), new Vector3(x1, y, z1), new Vector3(x1, y, z0) }, new[] { 0, 1, 2, 0, 2, 3 });
        }

        /// <summary>Adds this part's objects to a level scene while it is built (the level scenes are this part's own).</summary>
        public static void AddTo(string scene)
        {
        }

        /// <summary>Writes this part's data files (Host --make-data): none, the level scripts are ScriptScene's.</summary>
        public static void WriteData()
        {
        }

        internal static readonly string[] Texts =
        {
            "<Pause>", "Pause", "<Resume>", "Resume", "<Settings>", "Settings", "<GameOver>", "Game over", "<EndGame>", "Game ended",
            "<LevelCompleted>", "Level completed", "<Replay>", "Replay", "<Next>", "Next", "<Menu>", "Menu", "<OK>", "OK", "<Skip>", "Skip",
            "<TipMove>", "Move with the left stick.", "<TipStop>", "Stand still to aim better.", "<TipAim>", "Look around with the right side of the screen.",
            "<TipFire>", "Press the fire button to shoot.", "<TipAutoFire>", "Aim at a zombie and your weapon fires by itself.",
            "<TipNavigation>", "The arrow points to your goal.", "<TipSettings>", "Change the controls in the settings.", "<LevelUP>", "Level up!",
            "<Graphics>", "Graphics", "<Quality>", "Quality", "<Antialiasing>", "Antialiasing", "<Audio>", "Audio", "<Music volume>", "Music volume",
            "<Sound volume>", "Sound volume", "<Controls>", "Controls", "<Sensitivity>", "Sensitivity", "<Auto fire>", "Auto fire", "<Game>", "Game",
            "<Radar>", "Radar", "<Tutorial mode>", "Tutorial mode",
        };
    }
}
