using System.Collections.Generic;

/// <summary>
/// Saved progress of one level, stored per level ID by PlayerBinaryDataManager.
/// </summary>
[System.Serializable]
public class LevelData
{
    /// <summary>
    /// A snapshot of the player taken at a checkpoint of the level script.
    /// </summary>
    [System.Serializable]
    public class Checkpoint
    {
        /// <summary>
        /// 0, 1 and 2 are Checkpoint1-3; -1 is the level's start.
        /// </summary>
        public int CheckpointID = -1;
        /// <summary>
        /// Zero or less means none was saved and base health is used.
        /// </summary>
        public int Health;
        /// <summary>
        /// Medkits and grenades in reserve; the ones in hand are kept apart.
        /// </summary>
        public int Medkits;
        public int MedkitsInClip;
        public int Grenades;
        public int GrenadesInClip;
        public int Batteries;

        /// <summary>
        /// The default, (IAPid)0, is no weapon, so a fresh checkpoint restores no clip.
        /// </summary>
        public IAPid LightWeapon;
        public IAPid HeavyWeapon;
        public int LightWeaponAmmoInClip;
        public int HeavyWeaponAmmoInClip;
        public int HeavyWeaponAmmo;

        public bool hasExtraWeapon;
        public IAPid ExtraWeapon;
        public int ExtraWeaponAmmoInClip;
        public int ExtraWeaponAmmo;

        /// <summary>
        /// Names of the pickups already taken; they are hidden when the checkpoint loads.
        /// </summary>
        public List<string> CollectedItems = new List<string>();
    }

    /// <summary>
    /// The last entry is where play resumes.
    /// </summary>
    public List<Checkpoint> Checkpoints = new List<Checkpoint>();
    /// <summary>
    /// Best result so far.
    /// </summary>
    public int Stars;
    public bool isCompleted;
}
