/*
 * Base class for zombie body-part hit zones. Init finds the owning enemy agent, caches the part's
 * scale and adds a kinematic Rigidbody. OnEnable looks up the player on the main camera, restores
 * the scale and waits for the agent's AI id. GetShootOff decides whether a hit severs the part,
 * based on the player's weapon class, the part type, a random roll and how far the damage exceeds
 * the agent's health. Subclasses call it from Hit and apply their own blow effects.
 */
using UnityEngine;
using System.Collections;



public abstract class Zombie_Damager : MonoBehaviour
    {
        protected AI_Agent_Enemy Agent;
        protected Agent_Human Player;
        protected int AIUnitId;
        
        protected Vector3 ScaleCache;

        /// <summary>
        /// Scale given to a severed part; OnEnable undoes it by restoring ScaleCache.
        /// </summary>
        protected Vector3 Epsilon = new Vector3(0.00001f, 0.00001f, 0.00001f);

        /// <summary>
        /// Working chance in percent, written by GetShootOff. It is an instance field, so the value
        /// from the previous hit carries over when no branch sets it.
        /// </summary>
        protected int ShootOffChanse = 0;

        public abstract void Hit(int damage);

        public abstract void Explosion(Vector3 position);

        public void Init()
        {
            // Takes the first AI_Agent_Enemy found from the parent upward, including inactive
            // ones; indexing [0] throws if none exists. Init must run before Hit or Explosion,
            // since both use Agent.
            Agent = transform.parent.GetComponentsInParent<AI_Agent_Enemy>(true)[0];
            ScaleCache = transform.localScale;
            Rigidbody body = gameObject.AddComponent<Rigidbody>();
            // Kinematic, so the added body follows the transform instead of being simulated.
            body.isKinematic = true;
        }

         void OnEnable()
        {
            if (Camera.main != null)
            {
                Player = Camera.main.GetComponent<Agent_Human>();
            }
            // Undoes any earlier severing shrink each time the part is enabled.
            transform.localScale = ScaleCache;
            if (isActiveAndEnabled)
            StartCoroutine(GetAIid());
        }

        IEnumerator GetAIid()
        {
            while(Agent.NewAIid<0)
            yield return null;
            AIUnitId = Agent.NewAIid;
        }

        /// <summary>
        /// Checks run in order. Pelvis and projectile hits never sever, and sniper and melee hits
        /// always do. Otherwise part-and-class tables set a base chance, a second class switch
        /// scales it, and a random roll or overwhelming damage makes the final decision.
        /// </summary>
        protected bool GetShootOff(int damage, Zombie_Damager damager)
        {
            if (Player != null)
            {
                if (damager is Zombie_Pelvis)
                    return false;

                if (Player.CurrentWeapon.WeaponClass == Weapon.WeaponClassType.Projectile)
                    return false;

                if (Player.CurrentWeapon.WeaponClass == Weapon.WeaponClassType.SniperRifle || Player.CurrentWeapon.WeaponClass == Weapon.WeaponClassType.Melee)
                    return true;

                if (damager is Zombie_Arm)
                {
                    switch (Player.CurrentWeapon.WeaponClass)
                    {
                        case Weapon.WeaponClassType.AssaultRifle: ShootOffChanse = 60; break;
                        case Weapon.WeaponClassType.Shotgun: ShootOffChanse = 15; break;
                        case Weapon.WeaponClassType.Mashinegun: return true;
                        case Weapon.WeaponClassType.SMG: ShootOffChanse = 5; break;
                        // For pistols, the base chance is multiplied by max(1, caliber * caliber /
                        // 100), truncated. Caliber 12 gives 144 / 100 = 1; caliber 15 gives 2, so
                        // the arm chance of 10 becomes 20 here.
                        case Weapon.WeaponClassType.Pistol: ShootOffChanse = 10; ShootOffChanse *= Mathf.Max((int)(Player.CurrentWeapon.Caliber * Player.CurrentWeapon.Caliber / 100), 1); break;
                    }
                }

                if (damager is Zombie_Leg)
                {
                    switch (Player.CurrentWeapon.WeaponClass)
                    {
                        case Weapon.WeaponClassType.AssaultRifle: ShootOffChanse = 45; break;
                        case Weapon.WeaponClassType.Shotgun: ShootOffChanse = 10; break;
                        case Weapon.WeaponClassType.Mashinegun: return true;
                        case Weapon.WeaponClassType.SMG: ShootOffChanse = 5; break;
                        case Weapon.WeaponClassType.Pistol: ShootOffChanse = 5; ShootOffChanse *= Mathf.Max((int)(Player.CurrentWeapon.Caliber * Player.CurrentWeapon.Caliber / 100), 1); break;
                    }
                }

                if (damager is Zombie_Body)
                {
                    switch (Player.CurrentWeapon.WeaponClass)
                    {
                        case Weapon.WeaponClassType.AssaultRifle: ShootOffChanse = 5; break;
                        case Weapon.WeaponClassType.Shotgun: ShootOffChanse = 25; break;
                        case Weapon.WeaponClassType.Mashinegun: ShootOffChanse = 60; break;
                        case Weapon.WeaponClassType.SMG: return false;
                        case Weapon.WeaponClassType.Pistol: return false;
                    }
                }

                if (damager is Zombie_Head)
                {
                    switch (Player.CurrentWeapon.WeaponClass)
                    {
                        case Weapon.WeaponClassType.AssaultRifle: ShootOffChanse = 80; break;
                        case Weapon.WeaponClassType.Shotgun: return true;
                        case Weapon.WeaponClassType.Mashinegun: return true;
                        case Weapon.WeaponClassType.SMG: ShootOffChanse = 10; break;
                        case Weapon.WeaponClassType.Pistol: ShootOffChanse = 25; ShootOffChanse *= Mathf.Max((int)(Player.CurrentWeapon.Caliber * Player.CurrentWeapon.Caliber / 100), 1); break;
                    }
                }

            }

            // Second scaling by weapon class: assault rifle ×2, machine gun ×3, SMG ÷4 with
            // integer truncation (5 becomes 1), and pistols get the caliber factor again. So a
            // caliber-15 pistol on an arm ends at 10 × 2 × 2 = 40, and an assault rifle on an arm
            // ends at 60 × 2 = 120, above 100.
            switch (Player.CurrentWeapon.WeaponClass)
            {
                case Weapon.WeaponClassType.AssaultRifle: ShootOffChanse *= 2; break;
                case Weapon.WeaponClassType.Shotgun: ShootOffChanse *= 1; break;
                case Weapon.WeaponClassType.Mashinegun: ShootOffChanse *= 3; break;
                case Weapon.WeaponClassType.SMG: ShootOffChanse = ShootOffChanse / 4; break;
                case Weapon.WeaponClassType.Pistol: ShootOffChanse *= Mathf.Max((int)(Player.CurrentWeapon.Caliber * Player.CurrentWeapon.Caliber / 100), 1); break;
                case Weapon.WeaponClassType.SniperRifle: return true;
                case Weapon.WeaponClassType.Melee: return true;
                case Weapon.WeaponClassType.Projectile: return false;
            }

            // Also severs when damage - 3 * health exceeds health, that is, when damage is more
            // than four times the remaining health. For example, health 25 needs damage over 100.
            return (Utils.RandomRange(0, 100) < ShootOffChanse || (damage - Agent.Health * 3) > Agent.Health);
        }
    }
