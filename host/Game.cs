using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// What the Unity player does at launch: knows the build's scenes and assets, loads scene 0 and runs its first frame.
    /// </summary>
    public static class Game
    {
        static bool s_Registered;

        /// <summary>Starts the game afresh (saves under dataDir when given) and shows the main menu's first frame.</summary>
        public static void Boot(string dataDir = null)
        {
            StandIn.Reset();
            if (dataDir != null) StandIn.SetPersistentDataPath(dataDir);
            Register();
            SceneManager.LoadScene(0);
            StandIn.Step(1);
        }

        static void Register()
        {
            if (s_Registered) return;
            s_Registered = true;
            foreach (var a in typeof(Game).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
                if (((AssemblyMetadataAttribute)a).Key == "AssetsFolder") StandIn.SetDataPath(((AssemblyMetadataAttribute)a).Value);
            Assets.Register();
            StandIn.RegisterScene("MainMenu", MenuScene.Build);
            WeaponPrefabs.Register();
            EnemyPrefabs.Register();
            LevelScenes.Register();
            ScriptScene.Register();
            ToolScene.Register();
        }
    }
}
