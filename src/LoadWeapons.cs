/*
 * Builds the player's four-slot loadout as instances parented to the main camera. Load fills slot
 * 0 with the light weapon, 1 with the heavy weapon, 2 with the medkit and 3 with the grenade.
 * GetWeapon scans every loaded Weapon for a matching GoogleIAPKey and, unless forced, returns it
 * only when the shop's CheckIAP accepts the key. The light and heavy slots fall back to default
 * keys when the saved choice isn't found or isn't accepted. LoadWeapon clones the prefab and
 * places it under the camera.
 */
using UnityEngine;

    public class LoadWeapons : Singleton<LoadWeapons>
    {
        private const string Class = "LoadWeapons ";
        private Weapon[] AllWeapons;

        public Weapon[] Load()
        {
            // Besides giving the count for the log, this loads everything under Resources/Weapons
            // into memory, where FindObjectsOfTypeAll in GetWeapon can find it.
            Object[] WeaponAssets = Resources.LoadAll("Weapons");
            Singleton<Dispather>.GetInstance().Logger.WriteLog(Class, "Loaded ", WeaponAssets.Length, " weapons");


            //0 means Primary Weapon

            Weapon[] Loadouts = new Weapon[4];

            // The slot indexes are fixed, and code reading the returned array relies on this
            // order.
            Loadouts[0] = LoadWeapon(GetLightWeapon());

            //1 means Secondary Weapon

            Loadouts[1] = LoadWeapon(GetHeavyWeapon());
     

            //2 means Medkit

            Loadouts[2] = LoadWeapon("defaultMedkit");
            


            //3 means Offensive Weapon
            Weapon grenade = GetWeapon("defaultGrenade");
            GameObject result = Object.Instantiate(grenade.gameObject);
            grenade = result.GetComponent<Weapon>();
            result.transform.parent = Camera.main.transform;
            // The grenade's world pivot offset is negated and used as a local position, which
            // moves the pivot toward the camera origin. The extra term shifts it a further 0.3
            // units; LoadWeapon doesn't apply this shift.
            result.transform.localPosition = -(grenade.Pivot.position + Vector3.forward * 0.3f - result.transform.position);
            result.transform.localRotation = Quaternion.Euler(Vector3.zero);
            Loadouts[3] = grenade;
            
            return Loadouts;
        }
        private Weapon GetLightWeapon()
        {
            // The fallback runs when GetWeapon returns null, either because no weapon has the
            // saved key or because the shop check rejects it.
            return GetWeapon(PlayerBinaryDataManager.WeaponsData.LightWeapon) ?? GetWeapon("defaultLightWeapon");
        }
        private Weapon GetHeavyWeapon()
        {
            return GetWeapon(PlayerBinaryDataManager.WeaponsData.HeavyWeapon) ?? GetWeapon("defaultHeavyWeapon");
        }

        private Weapon GetWeapon(string key, bool force = false)
        {
            // Rescans every Weapon object in memory on each call, including prefabs and loaded
            // assets, not only instances in the scene.
            AllWeapons = Resources.FindObjectsOfTypeAll<Weapon>();
            foreach (Weapon item in AllWeapons)
            {
                // The first key match ends the search, even when the shop check then returns null.
                if (item.GoogleIAPKey.ToString() == key)
                {
                    if (force) return item;
                    // Force skips the shop check; LoadWeaponForce uses it.
                    return Singleton<Dispather>.GetInstance().Shop.CheckIAP(key) ? item : null;
                        
                }
            }
            return null;
        }

        private Weapon LoadWeapon(string key)
        {
            return LoadWeapon(GetWeapon(key));
        }

        public Weapon LoadWeaponForce(string key)
        {
            return LoadWeapon(GetWeapon(key,true));
        }

        private Weapon LoadWeapon(Weapon weapon)
        {
            GameObject result = Object.Instantiate(weapon.gameObject);
            weapon = result.GetComponent<Weapon>();
            result.transform.parent = Camera.main.transform;
            // Without a Pivot, the instance keeps the world position it had before parenting.
            if (weapon.Pivot != null)
            {
                result.transform.localPosition = -(weapon.Pivot.position - result.transform.position);
            }
            // Resetting the local rotation makes the weapon face the same way as the camera.
            result.transform.localRotation = Quaternion.Euler(Vector3.zero);
            return weapon;
        }
    }
