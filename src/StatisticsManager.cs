/*
 * Tracks per-session combat statistics and turns them into a score, XP and a player level. Most
 * stat setters store the value, recompute Score through UpdateScore and XP through UpdateXP, and
 * raise UI events. UpdateXP adds the session stats, weighted and multiplied by PlayerLevel, to the
 * XP saved at Init (XPcache), clamps the result and updates PlayerLevel, whose setter unlocks
 * achievements. Init, run from Start and Reset, builds the doubling XP thresholds, reads the saved
 * XP and starts the Timer that adds one to time each second. UpdateXP indexes LevelValues
 * directly, so Init must run before any setter that recomputes XP.
 */
using UnityEngine;
using System.Collections;

    /// <summary>
    /// Holds player progress and allows use of it application wide
    /// </summary>
    public class StatisticsManager : Singleton<StatisticsManager>
    {
        private const string Class = "StatisticsManager ";
        /// <summary>
        /// The number of XP thresholds; GetLevelByXP returns levels from 0 to 22.
        /// </summary>
        private const int LevelsCount = 22;
        private int[] LevelValues;
        /// <summary>
        /// Threshold for index 1; each later index doubles the one before, so LevelValues[21] =
        /// 1000 * 2^20 = 1,048,576,000, which still fits in an int.
        /// </summary>
        private const int Level1XP = 1000;
        #region Data
        private int _Shots;
        public int Shots
        {
            get
            {
                return _Shots;
            }
            set
            {
                _Shots = value;
                // Shots and Hits change XP only, never Score.
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }


        private int _Hits;
        public int Hits
        {
            get
            {
                return _Hits;
            }
            set
            {
                _Hits = value;
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }

        private int _Kills;
        public int Kills
        {
            get
            {
                return _Kills;
            }
            set
            {
                _Kills = value;
                // OnFrag fires before the recomputation, so its handlers still see the old Score
                // and XP. UpdateScore weighs kills by 100, headshots by 200, leg and arm shots by
                // 300 and seconds by 10. For example, 2 kills, 1 headshot and 30 seconds give 200
                // + 200 + 300 = 700.
                if (OnFrag != null) OnFrag();
                UpdateScore();
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }

		/// <summary>
		/// The per-weapon kill counters raise no events and change neither score nor XP.
		/// </summary>
		private int _KillsByPistol;
		public int KillsByPistol
		{ 
			get
			{
				return _KillsByPistol;
			}
			set
			{
				_KillsByPistol = value;	
			}
		}

		private int _KillsByShotgun;
		public int KillsByShotgun
		{ 
			get
			{
				return _KillsByShotgun;
			}
			set
			{
				_KillsByShotgun = value;
			}
		}

		private int _KillsByRifle;
		public int KillsByRifle
		{ 
			get
			{
				return _KillsByRifle;
			}
			set
			{
				_KillsByRifle = value;
			}
        }

		private int _HeadShots;
		public int HeadShots
		{ 
			get
			{
				return _HeadShots;
			}
			set
			{
				_HeadShots = value;
                UpdateScore();
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
		}

        private int _LegShots;
        public int LegShots
        {
            get
            {
                return _LegShots;
            }
            set
            {
                _LegShots = value;
                UpdateScore();
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }

        private int _ArmShots;
        public int ArmShots
        {
            get
            {
                return _ArmShots;
            }
            set
            {
                _ArmShots = value;
                UpdateScore();
                UpdateXP();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }

        /// <summary>
        /// Bites raise only OnDataUpdated and don't count toward score or XP.
        /// </summary>
        private int _Bites;
        public int Bites
        {
            get
            {
                return _Bites;
            }
            set
            {
                _Bites = value;
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }


        private int _Score;
        public int Score
        {
            get
            {
                return _Score;
            }
            set
            {
                // UpdateScore overwrites this setter's value on every recomputation, so a value
                // assigned from outside lasts only until the next stat change.
                _Score = value;
                if (OnScoreChanged != null) OnScoreChanged();
                if (OnDataUpdated != null) OnDataUpdated();
            }
        }
        /// <summary>
        /// Colour components are given on a 0-255 scale and divided by 255 into Unity's 0-1 range.
        /// </summary>
        private Color ColorOrange = new Color(1.0f, 79/255.0f, 0.0f);
        private Color ColorAzure = new Color(0f, 125/255.0f, 1.0f);
        private Color ColorGold = new Color(1.0f, 215/255.0f, 0.0f);
        private Color ColorSilver = new Color(192/255.0f, 192 / 255.0f, 192/255.0f);
        private Color ColorBronze = new Color(205/255.0f, 127 / 255.0f, 50/255.0f);
        /// <summary>
        /// These materials are created on first use by GetLevelColor and then cached.
        /// </summary>
        private Material Orange;
        private Material Azure;
        private Material Gold;
        private Material Silver;
        private Material Bronze;
        

        private int _XP;
        /// <summary>
        /// Current game XP
        /// </summary>
        public int XP
        {
            get
            {
                return _XP;
            }
            set
            {
                _XP = value;
                if (OnXPChanged != null) OnXPChanged();
				if (OnDataUpdated != null) OnDataUpdated();
            }
        }
        /// <summary>
        /// Holds the XP saved in PlayerData when Init ran; session XP builds on it, and GetXPGained
        /// is the difference.
        /// </summary>
        private int XPcache = 0;

        public System.Action OnPlayerLevelChanged;
        private int _PlayerLevel;
        /// <summary>
        /// Current player's level, changes on change
        /// </summary>
        public int PlayerLevel
        {
            get
            {
                return _PlayerLevel;
            }
            set
            {
                _PlayerLevel = value;
                if (OnPlayerLevelChanged != null) OnPlayerLevelChanged();
                if (OnDataUpdated != null) OnDataUpdated();
                // Init and UpdateXP assign the level only when it changes. GetLevelByXP returns 0
                // to 22, so the out-of-range unlock can fire only when PlayerLevel is set
                // directly.
                if (_PlayerLevel == 10) { Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_man_of_steel); }
                if (_PlayerLevel == 20) { Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_legend); }
                if (_PlayerLevel == LevelsCount) { Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_god); }
                if (_PlayerLevel < 0 || _PlayerLevel > LevelsCount) { Singleton<Dispather>.GetInstance().Achievements.UnlockAchievement(AchievementListZD1.achievement_break_the_system); }
            }
        }

        /// <summary>
        ///  For the UI
        /// </summary>
        public System.Action OnTimeChanged;

        /// <summary>
        /// For the UI
        /// </summary>
        public System.Action OnFrag;

        /// <summary>
        /// For the UI
        /// </summary>
        public System.Action OnScoreChanged;
        private int _time;

        /// <summary>
        /// For the UI
        /// </summary>
        public System.Action OnXPChanged;

        /// <summary>
        /// For the UI
        /// </summary>
        public System.Action OnDataUpdated;

        public int time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                if (OnTimeChanged != null) OnTimeChanged();
                UpdateScore();
				if (OnDataUpdated != null) OnDataUpdated();
            }
        }

        /// <summary>
        /// Retrieves the time as string in MM:SS format.
        /// </summary>
        /// <returns></returns>
        public string GetTimeAsString()
        {            
            // Minutes aren't padded and seconds are padded to two digits: 125 gives "2:05", and
            // 600 gives "10:00".
            return (time / 60).ToString() + ":" + ((time % 60) > 9 ? string.Empty : "0") + (time % 60).ToString();
        }

        #endregion

        /// <summary>
        /// Resets all progress variables
        /// </summary>
        public void Reset()
        {
            // Every assignment here goes through its setter, so Reset raises OnFrag and many
            // update events while it recomputes score and XP.
            Shots = 0;
            Hits = 0;
            Kills = 0;
            HeadShots = 0;
            LegShots = 0;
            ArmShots = 0;
            Bites = 0;
            Score = 0;
            time = 0;            
			KillsByPistol = 0;
			KillsByRifle = 0;
			KillsByShotgun = 0;
			// The running Timer has to stop and timerOn has to be cleared before Init. Otherwise
			// the new Timer would only set time to 0 and exit.
			StopAllCoroutines();
            timerOn = false;
            Init();


        }

        /// <summary>
        /// Gets the level XP threshold.
        /// </summary>
        /// <returns>The level value.</returns>
        /// <param name="index">Index.</param>
        public int GetLevelValue(int index)
        {
            // Thresholds are built on demand. An index outside the array returns 0, the same value
            // as index 0.
            if ((LevelValues == null) || (LevelValues.Length == 0))
            {
                GetLevelsThresholds();
            }
            if (index < 0)
            {
                return 0;
            }
            if (index > LevelValues.Length - 1)
            {
                return 0;
            }
            return LevelValues[index];
        }

        void Init()
        {
            //Define XP thresholds
            GetLevelsThresholds();


            

            // The saved XP becomes the baseline that session XP is added to.
            XPcache = PlayerBinaryDataManager.PlayerData.XP;

            // The setter runs only when the level actually differs, which avoids repeated events
            // and achievement checks.
            if (PlayerLevel != GetLevelByXP(XPcache))
            {
                PlayerLevel = GetLevelByXP(XPcache);
            }

            if (OnXPChanged != null) OnXPChanged();
            UpdateXP();
            //timer start
            if (isActiveAndEnabled)
                StartCoroutine(Timer());
        }


        /// <summary>
        /// Initialize
        /// </summary>
        void Start()
        {

             Init();   
            
           
        }

        private bool timerOn;

        /// <summary>
        /// Time tracker
        /// </summary>
        /// <returns>The timer.</returns>
        IEnumerator Timer()
        {
            time = 0;
            // When a Timer is already running, a second one only sets time to 0 and ends.
            if (!timerOn)
            {
                timerOn = true;

                while (true)
                {
                    yield return new WaitForSeconds(1);
                    time += 1;
                }
            }
        }

        /// <summary>
        /// Updates the score.
        /// </summary>
        void UpdateScore()
        {
            //Calculate the score
            Score = Kills * 100 + HeadShots * 200 + LegShots * 300 + ArmShots * 300 + time * 10;
        }

        /// <summary>
        /// Updates the XP (experience).
        /// </summary>
        void UpdateXP()
        {

            // The weighted session stats are multiplied by PlayerLevel, so at level 0 they add
            // nothing. For example, with XPcache 1500 (level 2), 10 shots, 5 hits and 1 kill: (10
            // + 10 + 10) * 2 = 60, giving 1560. XP is assigned twice, and the first assignment
            // raises OnXPChanged with the value before clamping.
            XP = XPcache + (Shots + Hits * 2 + Kills * 10 + HeadShots * 20 + LegShots * 20 + ArmShots * 20) * PlayerLevel;
            // Clamped to 0 through LevelValues[21] - 1, so XP computed here yields at most level
            // 21. Reads LevelValues without a null check.
            XP = Mathf.Clamp(XP, 0, LevelValues[LevelValues.Length-1]-1);
            if (PlayerLevel != GetLevelByXP(XP))
            {
                PlayerLevel = GetLevelByXP(XP);
            }
        }

        /// <summary>
        /// Gets the Players level by XP.
        /// </summary>
        /// <returns>The level by XP.</returns>
        /// <param name="xp">Xp.</param>
        public int GetLevelByXP(int xp)
        {
            if ((LevelValues == null) || (LevelValues.Length == 0))
            {
                GetLevelsThresholds();
            }
            // The result is the number of thresholds at or below xp, because the array ascends.
            // Since LevelValues[0] is 0, an xp of 0 gives level 1, 999 gives 1, 1000 gives 2, and
            // only negative xp gives 0.
            int result = 0;
            for (int i = 0; i < LevelValues.Length; i++)
            {
                if (xp >= LevelValues[i])
                {
                    result = i + 1; //due to player is the level of wich value is lower or equal in array
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the array of player levels XP thresholds.
        /// </summary>
        void GetLevelsThresholds()
        {
            LevelValues = new int[LevelsCount];
            LevelValues[0] = 0;

            LevelValues[1] = Level1XP;
            for (int i = 2; i < LevelValues.Length; i++)
            {
                LevelValues[i] = LevelValues[i-1] * 2;
            }


        }

        public Material GetLevelColor(int Level)
        {

            Material mat = null;
            // The if statements cascade, and the last one that holds wins: up to 5 is bronze, 6 to
            // 10 silver, 11 to 15 gold, 16 to 20 azure, 21 to 25 orange, and above 25 null. A low
            // level creates every material above its tier along the way.
            if (Level  <= 25)
            {
                if (Orange == null)
                {
                    // Instantiating the template material gives a copy, so SetColor doesn't change
                    // the shared UI_Template asset.
                    Orange = Orange ?? (Material)Instantiate(Resources.Load("UI_Template"));
                    Orange.SetColor("_Color", ColorOrange);
                }
                mat = Orange;
            }
            

            if (Level <= 20)
            {
                if (Azure == null)
                {
                    Azure = Azure ?? (Material)Instantiate(Resources.Load("UI_Template"));
                    Azure.SetColor("_Color", ColorAzure);
                }
                mat = Azure;
            }


            if (Level <= 15)
            {
                if (Gold == null)
                {
                    Gold = Gold ?? (Material)Instantiate(Resources.Load("UI_Template"));
                    Gold.SetColor("_Color", ColorGold);
                }
                mat = Gold;
            }
            

            if (Level <= 10)
            {
                if (Silver == null)
                {
                    Silver = Silver ?? (Material)Instantiate(Resources.Load("UI_Template"));
                    Silver.SetColor("_Color", ColorSilver);
                }
                mat = Silver;
            }
            

            if (Level <= 5)
            {
                if (Bronze == null)
                {
                    Bronze = Bronze ?? (Material)Instantiate(Resources.Load("UI_Template"));
                    Bronze.SetColor("_Color", ColorBronze);
                }
                mat = Bronze;
            }
            
            return mat;
        }

        public int GetXPGained()
        {
            // The XP gained this session, bounded by the clamp in UpdateXP.
            return XP - XPcache;
        }
    }
