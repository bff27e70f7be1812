/*
 * Drives the main menu. Awake clones the level template once for each entry in the level manager's
 * list, sets the starting visibility of each menu layer, and maps dispatcher signals to handlers.
 * Most handlers pass straight through to Levels_Manager. The rest swap layers, such as the level
 * and arena selector and the shop. Opening the shop waits on a loader coroutine before handing
 * control to ShopUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Управление меню
public class UI_Control : MonoBehaviour 
{
    // * Level Selection * //
    [Header("Level Select")]
    public Level l;

    // * Canvas Layers * //
    [Header("UI Layers")]
    public GameObject MainUI;
    public GameObject Background;
    public GameObject MenuButtons;
    public GameObject LevelSelect;

    public GameObject GPG_Buttons;
    public GameObject GPG_Info;

	public GameObject StoreUI;
	public GameObject ShopBackground;
    public GameObject Weapon;

    /// <summary>
    /// Clones made by LoadLevelsData; Show filters them by their arena flag.
    /// </summary>
    private List<Level> LevelsList = new List<Level>();

    void Awake()
    {
        // * LEVEL SELECT START * //
        LoadLevelsData();

        // * LAYERS START * //

        MainUI.SetActive(true);
        Background.SetActive(true);
        MenuButtons.SetActive(true);
        LevelSelect.SetActive(false);

        GPG_Buttons.SetActive(true);
        GPG_Info.SetActive(false);

		StoreUI.SetActive(false);
		ShopBackground.SetActive(false);
        Weapon.SetActive(false);

        // * LAYERS END * //

        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.MM_NewGame, NewGame);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.MM_Continue, Continue);

        Singleton<Dispather>.GetInstance ().Signal.AddListener (Signal.MM_LevelSelect, ShowLevels);
        Singleton<Dispather>.GetInstance ().Signal.AddListener (Signal.MM_ArenaSelect, ShowArenas);
        Singleton<Dispather>.GetInstance ().Signal.AddListener (Signal.MM_HideLevelSelect, HideLevels);

		Singleton<Dispather>.GetInstance ().Signal.AddListener (Signal.MM_Shop, EnterShop);
		Singleton<Dispather>.GetInstance ().Signal.AddListener (Signal.S_Exit, ExitShop);

        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.MM_OtherGames, OtherGames);
        Singleton<Dispather>.GetInstance ().Signal.AddListener(Signal.MM_Exit, ApplicationExit);

        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.GPG_ShowInfo, ShowGPG_Info);

        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.E_Menu, Menu);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.E_ReplayCheckpoint, Replay);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.E_ReplayLevel, ReplayFromStart);
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.E_NextLevel, LoadNextLevel);
    }

    void LoadLevelsData()
    {
        // With no level data, no clones are made and only the template is hidden.
        if (Singleton<Levels_Manager>.GetInstance().LevelDictionary != null && Singleton<Levels_Manager>.GetInstance().LevelDictionary.Count > 0)
        {
            for (int i = 0; i < Singleton<Levels_Manager>.GetInstance().LevelDictionary.Count; i++)
            {
                // Each clone sits beside the template under the same parent. Local scale is reset
                // to one because SetParent keeps the world position, which can change local scale.
                var level = Instantiate(l.gameObject).GetComponent<Level>();
                level.gameObject.transform.SetParent(l.gameObject.transform.parent);
                level.gameObject.transform.localScale = Vector3.one;
                // Clones take their ids in list order, starting at index 0, and each id is
                // assigned before SetLevelData runs on that clone.
                level.id = Singleton<Levels_Manager>.GetInstance().LevelDictionary[i].ID;
                level.SetLevelData();
                LevelsList.Add(level);
            }
        }

        // The template is hidden only after cloning; Instantiate copies active state, so the
        // clones start out active.
        l.gameObject.SetActive(false);
    }

    void NewGame()
    {
        Singleton<Levels_Manager>.GetInstance().NewGame();
    }

    void Continue()
    {
        Singleton<Levels_Manager>.GetInstance().Continue();
    }

    void ShowLevels()
    {
        Show(false);
    }

    void ShowArenas()
    {
        Show(true);
    }

    void HideLevels()
    {
        LevelSelect.SetActive(false);
    }

    void Show(bool isArena)
    {
        // Each clone's arena flag is looked up in Levels_Manager by id; matching clones are shown
        // and the rest hidden. LevelSelect is turned off before the change and on after it, so it
        // and its components run OnEnable again with the new set of children.
        GPG_Info.SetActive(false);
        LevelSelect.SetActive(false);
        for (int i = 0; i < LevelsList.Count; i++)
        {
            if (Singleton<Levels_Manager>.GetInstance().GetLevelByID(LevelsList[i].id).isArena == isArena)
            {
                LevelsList[i].gameObject.SetActive(true);
            }
            else
            {
                LevelsList[i].gameObject.SetActive(false);                
            }
        }
        LevelSelect.SetActive(true);
    }

	void EnterShop()
	{
	    // StartCoroutine needs an active behaviour; when inactive, the shop is not opened at all.
	    if (isActiveAndEnabled)
	    {
	        StartCoroutine(ShopLoader());
	    }
	}

	IEnumerator ShopLoader()
	{
		// The loader stays up for one scaled-time second before the menu is swapped for the store;
		// at a time scale of 0 this wait would not end.
		Singleton<PlayServices>.GetInstance().ShowLoader();
		yield return new WaitForSeconds(1);

		MainUI.SetActive(false);
		StoreUI.SetActive(true);
		ShopBackground.SetActive(true);
	    Weapon.SetActive(true);

	    // Runs after the store layers are switched on, since FindObjectOfType only finds active
	    // objects.
	    FindObjectOfType<ShopUI>().EnterShop();
	}

	void ExitShop()
	{
		MainUI.SetActive(true);
		StoreUI.SetActive(false);
		ShopBackground.SetActive(false);
	    Weapon.SetActive(false);

	    // Leaving the shop is immediate, with no loader.
	    FindObjectOfType<ShopUI>().ExitShop();
    }

    void ShowGPG_Info()
    {
        GPG_Info.SetActive(true);
    }

    void OtherGames()
    {
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio+Games");
    }

    void ApplicationExit()
    {
        // The loader is shown before quitting; Application.Quit does nothing in the editor.
        Singleton<PlayServices>.GetInstance().ShowLoader();
        Application.Quit();
    }

    void LoadNextLevel()
    {
        Singleton<Levels_Manager>.GetInstance().LoadNextLevel();
    }

    void Replay()
    {
        Singleton<Levels_Manager>.GetInstance().ReplayLastCheckpoint();
    }

    void ReplayFromStart()
    {
        Singleton<Levels_Manager>.GetInstance().ReplayFromStart();
    }

    void Menu()
    {
        Singleton<Levels_Manager>.GetInstance().LoadMenu();
    }
}
