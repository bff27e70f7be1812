/*
 * Keeps an inspector-filled list of Level records and drives scene loading and per-level progress.
 * LoadLevel finds a level by ID and stores it as currentLevel, records it as the last level unless
 * it is an arena, mutes the mixer's Sounds parameter, reports an analytics view and loads the
 * level's scene. An unknown ID falls back to scene 0. The checkpoint, star and completion methods
 * each read a LevelData from PlayerBinaryDataManager, change it and write it back, and they need a
 * currentLevel set by an earlier successful LoadLevel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System;

public class Levels_Manager : Singleton<Levels_Manager> {

    //levels Info
    [System.Serializable]
    public class Level
    {
        public string ID;
        public bool isArena;
        public Sprite Icon;
        public string Name;
        public string UnlockID;
        public bool Locked;
        public string NextLevelID;
        public string SceneName;
        public TextAsset BinaryGameDatAsset;
        }
    /// <summary>
    /// Order matters: the first entry is the starting level used by NewGame.
    /// </summary>
    public List<Level> LevelDictionary = new List<Level>();
    public Level currentLevel;
   

    //NextLevelID
    [HideInInspector]
    public int NextLevelID = -1;

    [HideInInspector]
    public bool AutoLoad = false;

    public Level FirstLevel()
    {
        // Throws when the list is empty.
        return LevelDictionary[0];
    }

    public void NewGame()
    {                
        string startLevelID = FirstLevel().ID;
        // The first level's checkpoints are reset to one default checkpoint before loading, so a
        // new game ignores any saved progress there.
        ClearCheckpoint(startLevelID);
        LoadLevel(startLevelID);

    }

    public void ClearCheckpoint(string id)
    {
        LevelData ld = PlayerBinaryDataManager.GetLevelData(id);
        ld.Checkpoints.Clear();
        ld.Checkpoints.Add(new LevelData.Checkpoint());
        PlayerBinaryDataManager.SetLevelData(id, ld);
    }

    public void Continue()
    {
       LoadLevel(PlayerBinaryDataManager.LastLevelID);
    }

    public Level GetLevelByID(string id)
    {
        // Returns the first entry whose ID matches exactly, or null when there is none.
        return LevelDictionary.Find(delegate (Level query)
       {
           return query.ID == id;
       });
    }

    //Loading levels
    public void LoadLevel(string id)
    {
       
        AutoLoad = false;
        NextLevelID = -1;
        // The loader is shown before the synchronous scene load that follows.
        Singleton<PlayServices>.GetInstance().ShowLoader(0.1f);
        Level level = GetLevelByID(id);

        currentLevel = level;
        // On an unknown ID, currentLevel is set to null as well, so the methods below that read
        // currentLevel need a successful load first.
        if (level == null)

            {
            Singleton<Dispather>.GetInstance().Analytics.SendView("Main Menu");
            SceneManager.LoadScene(0,LoadSceneMode.Single);
        }
       else
        {
            // Only this one statement is conditional. Arena levels never become the last level, so
            // Continue resumes the last non-arena level. The muting below runs for every level
            // that is found.
            if (!level.isArena)
                PlayerBinaryDataManager.LastLevelID = level.ID;        
                //Muting
           List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
           groups.AddRange(Resources.FindObjectsOfTypeAll<AudioMixerGroup>());
           // Needs a loaded mixer group named "Master". The exposed "Sounds" parameter is set to
           // -80 dB, the quietest level a mixer fader reaches.
           AudioMixer mixer = groups.Find(query => query.name == "Master").audioMixer;
           mixer.SetFloat("Sounds", -80F);

            Singleton<Dispather>.GetInstance().Analytics.SendView(level.Name);
            SceneManager.LoadScene(level.SceneName, LoadSceneMode.Single);
        }
    }
    public void LoadMenu()
    {
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }

    public void ReplayLastCheckpoint()
    {
        LoadLevel(currentLevel.ID);
    }

    public void ReplayFromStart()
    {
        LevelData ld = PlayerBinaryDataManager.GetLevelData(currentLevel.ID);        
        // Drops every checkpoint whose CheckpointID isn't -1 and then reloads, so play restarts
        // from the entries with ID -1.
        ld.Checkpoints.RemoveAll(query => query.CheckpointID != -1);
        PlayerBinaryDataManager.SetLevelData(currentLevel.ID, ld);
        ReplayLastCheckpoint();

    }

    public void LoadNextLevel()
    {        
        // With no next level, the player goes back to the menu.
        if (String.IsNullOrEmpty(currentLevel.NextLevelID))
        {
            LoadMenu();
            return;
        }
        // The next level's checkpoints are reset before the lock check, so this happens even when
        // the level turns out to be locked.
        LevelData ld = PlayerBinaryDataManager.GetLevelData(currentLevel.NextLevelID);
        ld.Checkpoints.Clear();
        ld.Checkpoints.Add(new LevelData.Checkpoint());
        PlayerBinaryDataManager.SetLevelData(currentLevel.NextLevelID, ld);

        if (GetLevelByID(currentLevel.NextLevelID).Locked)
        {
            LoadMenu();
            return;
        }

        LoadLevel(currentLevel.NextLevelID);
    }

    public void SetStars(int stars)
    {
        LevelData level = PlayerBinaryDataManager.GetLevelData(currentLevel.ID);
        // Only the best result is kept. For example, if 3 stars are saved and 2 are earned now, 3
        // stays.
        level.Stars = Mathf.Max(stars, level.Stars);
        PlayerBinaryDataManager.SetLevelData(currentLevel.ID, level);

    }

    public void CompleteLevel()
    {
        LevelData level = PlayerBinaryDataManager.GetLevelData(currentLevel.ID);
        level.isCompleted = true;
        PlayerBinaryDataManager.SetLevelData(currentLevel.ID, level);
        
    }
}
