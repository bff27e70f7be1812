/*
 * Builds object pools from prefabs under Resources at first use of each nested static class.
 * Enemies makes one pool per prefab in "New2", creating scaled, initialized enemies kept across
 * scene loads, and finds pools by partial name. Effects makes one pool per prefab in "Effects",
 * reading pool size and scale from the prefab name. It parks instances inactive under
 * EffectManager both when created and when reset.
 */
using UnityEngine;
using System.Collections.Generic;
using Smooth.Pools;

public class Pools : MonoBehaviour {

	public static class Enemies {

        const float BaseScale = 1.3f;
        const float RandomScale = 0.05f;
        /// <summary>
        /// Must stay above EnemyPools: static initializers run in textual order, so LoadEnemies
        /// would otherwise see a size of 0.
        /// </summary>
        static readonly int DefaultPoolSize = Singleton<GraphicsOptimizer>.GetInstance().hasLowMemory ? 8 : 15;

		public static readonly Pool<GameObject>[] EnemyPools = LoadEnemies("New2");

        static Pool<GameObject>[] LoadEnemies(string path) {
            List<Pool<GameObject>> poolList = new List<Pool<GameObject>>();
            Object[] assets = Resources.LoadAll(path);
            for (int i = 0; i != assets.Length; i++) {
                // go is declared inside the loop, so each factory lambda captures its own prefab
                // rather than the last one.
                GameObject go = assets[i] as GameObject;
                poolList.Add(new Pool<GameObject>(() => { return CreateEnemy(go); }, ResetEnemy, DefaultPoolSize, go.name));
            }
            return poolList.ToArray();
        }

        public static GameObject CreateEnemy(GameObject prefab) {
            GameObject enemy = UnityEngine.Object.Instantiate(prefab);
            UnityEngine.Object.DontDestroyOnLoad(enemy);
            // Multiplies the prefab's scale by a factor in [1.25, 1.35].
            enemy.transform.localScale *= BaseScale + Random.Range(-RandomScale, RandomScale);
            enemy.GetComponent<AudioPlayer>().Init();
            enemy.GetComponent<CharacterShadows>().Init();
            // Index 0 needs at least one RadarMark, counting inactive ones.
            enemy.GetComponentsInChildren<RadarMark>(true)[0].GetMaterial();
            var damagers = enemy.GetComponentsInChildren<Zombie_Damager>(true);
            for (int i = 0; i != damagers.Length; i++)
                damagers[i].Init();
            enemy.GetComponent<AI_Agent_Enemy>().Init();
            return enemy;
        }

        public static void ResetEnemy(GameObject enemy) {
            enemy.SetActive(false);
        }

        /// <summary>
        /// Substring match: every pool whose name contains the query is returned, and no match
        /// gives an empty list.
        /// </summary>
        public static List<Pool<GameObject>> GetEnemyPoolByName(string name) {
            List<Pool<GameObject>> res = new List<Pool<GameObject>>();
            for (int i = 0; i != EnemyPools.Length; i++)
                if (EnemyPools[i].name.Contains(name))
                    res.Add(EnemyPools[i]);
            return res;
        }
    }

    public static class Effects {

        public static readonly Pool<GameObject>[] EffectPools = LoadEffects("Effects");
        
        static Pool<GameObject>[] LoadEffects(string path) {
            List<Pool<GameObject>> poolList = new List<Pool<GameObject>>();
            Object[] assets = Resources.LoadAll(path);
            for (int i = 0; i != assets.Length; i++) {
                GameObject go = assets[i] as GameObject;
                // Names follow a part_size_scale pattern: a prefab named X_10_1.5 gets a pool of
                // 10 at scale 1.5, and a name with fewer than three parts throws.
                int poolSize = System.Convert.ToInt32(go.name.Split('_')[1]);
                // Read with the invariant culture, so the decimal separator in names is a point
                // whatever the device's locale.
                float scale = System.Convert.ToSingle(go.name.Split('_')[2], System.Globalization.CultureInfo.InvariantCulture);
                poolList.Add(new Pool<GameObject>(() => { return CreateEffect(go, scale); }, ResetEffect, poolSize, go.name));
            }
            return poolList.ToArray();
        }

        public static GameObject CreateEffect(GameObject prefab, float scale) {
            GameObject effect = Object.Instantiate(prefab);
            effect.SetActive(false);
            effect.transform.SetParent(EffectManager.GetInstance().transform);
            ParticleSystem ps = effect.GetComponent<ParticleSystem>();
            if (ps != null) {
                ps.startSize *= scale;
                // Iterating a Transform visits direct children only, so deeper particle systems
                // keep their size.
                foreach (Transform t in effect.transform) {
                    ps = t.gameObject.GetComponent<ParticleSystem>();
                    if (ps)
                        ps.startSize *= scale;
                }
            }
            else
                effect.transform.localScale = new Vector3(scale, scale, scale);
            return effect;
        }

        public static void ResetEffect(GameObject effect) {
            effect.SetActive(false);
            effect.transform.SetParent(EffectManager.GetInstance().transform);
        }
    }
}
