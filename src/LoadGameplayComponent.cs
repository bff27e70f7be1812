/*
 * Runs the move from the menu into gameplay as one Start coroutine. It loads the _MainGameplay
 * scene additively while feeding a loader bar, waits until the player agent on the main camera is
 * initialized, restores its health, ammo and collected items from the level's last saved
 * checkpoint, and puts the player on the ground below this object. It then prewarms effects,
 * initializes the respawner, and after a further second sets isLoaded, hides the loader, removes
 * the menu camera, reports the level view to analytics and applies the saved sound level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.Audio;

public class LoadGameplayComponent : SingletonTemporary<LoadGameplayComponent>
{
    AsyncOperation LoadLevel;
    public bool isLoaded;
    public GameObject PlayerGO;
    public Transform PlayerTransform;
    public Camera MainCamera;

    void Awake ()
    {
        Destroy (GetComponent<Camera>());
    }

    System.Collections.IEnumerator Start()
    {
        LoadLevel = SceneManager.LoadSceneAsync("_MainGameplay", LoadSceneMode.Additive);
        float t = 0f;
        // The loader value adds half the load progress to elapsed seconds, clamped to 1; at
        // progress 0.4 after 0.3 s it shows 0.5, and time alone fills it after one second.
        while (!LoadLevel.isDone)
        {
            t += Time.deltaTime;
            
            Singleton<PlayServices>.GetInstance().ShowLoader (Mathf.Clamp(LoadLevel.progress*0.5f + t, 0f, 1f));

            yield return null;
        }

        SingletonTemporary<ScriptEditor>.GetInstance().BinaryGameDatAsset = Singleton<Levels_Manager>.GetInstance().currentLevel.BinaryGameDatAsset;
        Agent_Human reference = Camera.main.GetComponent<Agent_Human>();

        // Checkpoint values are written only after the player agent on the main camera reports
        // isInited.
        while(!reference.isInited)
            yield return null;

        LoadCheckpointData(ref reference);

        Singleton<PlayServices>.GetInstance().ShowLoader(1f);
        
        PlayerGO = GameObject.FindGameObjectWithTag("Player");
        MainCamera = Camera.main;

        PlacePlayerOnGround();

        Singleton<EffectManager>.GetInstance();
        Singleton<EffectManager>.GetInstance().PrewarmEffects();

        Singleton<Dispather>.GetInstance().Respawner.Init();
        // Collects garbage once after loading, before the one-second wait that precedes isLoaded.
        GC.Collect();

        yield return new WaitForSeconds(1f);

        isLoaded = true;

        Singleton<PlayServices>.GetInstance().HideLoader();
        Destroy (GameObject.Find ("MenuCamera"));

        Singleton<Dispather>.GetInstance().Analytics.SendView((Singleton<Levels_Manager>.GetInstance().currentLevel.isArena? "Arena " : "Level") + Singleton<Levels_Manager>.GetInstance().currentLevel.Name);

        // Coroutines cannot start on an inactive or disabled component, hence the check.
        if (isActiveAndEnabled) StartCoroutine(FadeInAudio(PlayerBinaryDataManager.SettingsData.SoundLevel));
    }

    /// <summary>
    /// Applies the current level's last checkpoint to the agent and hides the objects it lists as
    /// collected.
    /// </summary>
    static void LoadCheckpointData(ref Agent_Human reference)
    {
        List<LevelData.Checkpoint> checkpoints = PlayerBinaryDataManager.GetLevelData(Singleton<Levels_Manager>.GetInstance().currentLevel.ID).Checkpoints;

        // The last checkpoint is used; an empty list counts as a fresh start.
        LevelData.Checkpoint lastCheckpoint = checkpoints.Count > 0 ? checkpoints[checkpoints.Count - 1] : new LevelData.Checkpoint();

        // A saved health of zero or below falls back to BaseHealth.
        reference.Health = lastCheckpoint.Health > 0? lastCheckpoint.Health : reference.BaseHealth;

        // A saved clip count is kept only when the slot holds the weapon key that was saved;
        // otherwise the clip is refilled to ClipSize.
        if (reference.WeaponSlots[0].SlotWeapon.GoogleIAPKey == lastCheckpoint.LightWeapon)
            reference.WeaponSlots[0].SlotWeapon.Clip = lastCheckpoint.LightWeaponAmmoInClip;
        else
            reference.WeaponSlots[0].SlotWeapon.Clip = (int)reference.WeaponSlots[0].SlotWeapon.ClipSize;

        if (reference.WeaponSlots[1].SlotWeapon.GoogleIAPKey == lastCheckpoint.HeavyWeapon)
        {
            reference.WeaponSlots[1].SlotWeapon.Clip = lastCheckpoint.HeavyWeaponAmmoInClip;
            reference.WeaponSlots[1].SlotWeapon.Ammo  = lastCheckpoint.HeavyWeaponAmmo;
        }else
        {
            // On a mismatch the heavy weapon's reserve is also set to one clip, e.g. ClipSize 30
            // gives Clip 30 and Ammo 30.
            reference.WeaponSlots[1].SlotWeapon.Clip = (int)reference.WeaponSlots[1].SlotWeapon.ClipSize;
            reference.WeaponSlots[1].SlotWeapon.Ammo = (int)reference.WeaponSlots[1].SlotWeapon.ClipSize;
        }

        // The one in hand first, so that setting the reserve does not reload it.
        reference.Medkit.Clip = lastCheckpoint.MedkitsInClip;
        reference.Medkit.Ammo = lastCheckpoint.Medkits;
        reference.Grenade.Clip = lastCheckpoint.GrenadesInClip;
        reference.Grenade.Ammo = lastCheckpoint.Grenades;
        reference.Flashlight.Clip = lastCheckpoint.Batteries;
        PlayerBinaryDataManager.UpdateUI();
                
        if(lastCheckpoint.hasExtraWeapon)
        {
            reference.AddExtraWeapon(lastCheckpoint.ExtraWeapon.ToString());
            // The restored counts go to the last slot, which the code takes to be the weapon
            // AddExtraWeapon just added.
            reference.WeaponSlots[reference.WeaponSlots.Count - 1].SlotWeapon.Ammo = lastCheckpoint.ExtraWeaponAmmo;
            reference.WeaponSlots[reference.WeaponSlots.Count - 1].SlotWeapon.Clip = lastCheckpoint.ExtraWeaponAmmoInClip;
        }
        
        foreach(var itemname in lastCheckpoint.CollectedItems)
        {
            // GameObject.Find looks up active objects by name; names that match none are skipped.
            var checkableitem = GameObject.Find (itemname);
            if(checkableitem!=null)
            checkableitem.SetActive (false);
        }
    }

    void PlacePlayerOnGround()
    {
        PlayerTransform = PlayerGO.transform;

        // The ray starts at this object's position, the spawn point, and points straight down.
        Ray ray = new Ray(transform.position, Vector3.down);
        RaycastHit hit;

        // With no ground within 10 units below, the spawn point itself is used.
        if (!Physics.Raycast(ray, out hit, 10f))
            hit.point = transform.position;

        // With center (0, 1, 0) and height 2, the position becomes hit.point raised by Epsilon, so
        // the capsule's base rests on the ground.
        CharacterController cc = PlayerGO.GetComponent<CharacterController>();
        
        // Puts the bottom of the controller capsule on the hit point, a tiny distance above it.
        PlayerTransform.position = hit.point - cc.center + new Vector3(0f, cc.height / 2f + Mathf.Epsilon, 0f);
        PlayerTransform.rotation = transform.rotation;
    }

    System.Collections.IEnumerator FadeInAudio(float volume)
    {
        List<AudioMixerGroup> MixerGroup = new List<AudioMixerGroup>();
        MixerGroup.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
        // Searches every loaded mixer group, including ones not placed in the scene, for the one
        // named Master and takes its mixer.
        AudioMixer Mixer = MixerGroup.Find(query => query.name == "Master").audioMixer;

        yield return null;

        // After one frame, the exposed Sounds parameter is set straight to the saved sound level.
        Mixer.SetFloat ("Sounds", volume);
    }
}
