/*
 * Tracks the current level goal and drives its HUD. A goal is either a go-to target, reached when
 * the main camera comes within three units, a kill count, or a survival time. Goals are checked
 * and displayed on each StatisticsManager data update, and meeting one advances ScriptEditor to
 * its next step. On arena levels, kill and time goals first run a wave countdown that switches the
 * respawner between slow and fast spawning. Target and WaveCounter are static, so they are shared
 * by every instance and read by Navigator.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveManager : MonoBehaviour {
    /// <summary>
    /// Distance within which CheckTarget counts the target as reached.
    /// </summary>
    private const float Threshold = 3;

    [Header("Goals UI")]
    public GameObject TimeIcon;
    public Text TimeText;
    public GameObject KillIcon;
    public Text KillText;

    [Header("Target Sign")]
    public GameObject TriggerSign;

    private bool hasKillsGoal;
    private int KillsGoal;
    private int StartKillsGoal;

    private bool hasTimeGoal;
    private int TimeGoal;
    private int StartTimeGoal;

    public static Transform Target = null;
    public static int WaveCounter = 0;
    
	void Start () {
        // CheckGoals is subscribed before UpdateUI, so a goal met on an update is cleared before
        // the HUD redraws and is hidden in that same update.
        Singleton<StatisticsManager>.GetInstance().OnDataUpdated += CheckGoals;
        Singleton<StatisticsManager>.GetInstance().OnDataUpdated += UpdateUI;
	}

    void OnDestroy() {
        if(Singleton<StatisticsManager>.GetInstance() != null) {
            Singleton<StatisticsManager>.GetInstance().OnDataUpdated -= CheckGoals;
            Singleton<StatisticsManager>.GetInstance().OnDataUpdated -= UpdateUI;
        }
    }

    //-------------------------------------------------------
    public void SetGoToTarget(string TargetName) {
        SetTarget(TargetName, true, false);
    }

    public void SetGoToTargetHidden(string TargetName) {
        SetTarget(TargetName, false, false);
    }

    public void SetGoToTargetMoving(string TargetName) {
        SetTarget(TargetName, true, true);
    }

    void SetTarget(string TargetName, bool showpointer, bool isMoving) {
        // GameObject.Find looks only at active objects with exactly this name.
        Target = GameObject.Find(TargetName).transform;
        SetTarget(Target, showpointer, isMoving);
    }

    void SetTarget(Transform target, bool showpointer, bool isMoving) {
        Target = target;

        RaycastHit hit;
        // If nothing lies within 5 units below, the sign goes to the target itself.
        if (!Physics.Raycast(Target.transform.position, Vector3.down, out hit, 5f))
            hit.point = Target.transform.position;
        // The sign sits 0.1 above the ground hit; with isMoving it is parented to the target so
        // that it follows it.
        TriggerSign.transform.position = hit.point + Vector3.up * 0.1f;
        TriggerSign.transform.parent = isMoving ? Target.transform : null;
        TriggerSign.SetActive(true);
        // The first three MeshRenderers under the sign, in hierarchy order, are toggled, so the
        // sign needs at least three.
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[0].enabled = showpointer;
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[1].enabled = showpointer;
        TriggerSign.GetComponentsInChildren<MeshRenderer>()[2].enabled = showpointer;
    }

    void SetTimerGoal(float goal) {
        // The goal is truncated to an int to pick the coroutine overload; for example, 30.9
        // becomes 30.
        StartCoroutine(SetTimerGoal((int)goal));
    }

    IEnumerator Countdown() {
        // The first wave starts spawning at once. Later waves switch to slow spawning and give 10
        // seconds to clear the rest and 15 to prepare. Every wave then ends with a 10-second
        // countdown, fast spawning and a higher WaveCounter.
        if(WaveCounter == 0) {
            Singleton<Dispather>.GetInstance().Respawner.StartSpawn();
            Singleton<Dispather>.GetInstance().Respawner.SpawnMob();
        }
        if(WaveCounter > 0) {
            Singleton<Dispather>.GetInstance().Respawner.SetSlowSpawn();
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<KillRest>"), MessageBox.MessageType.Info, 2, 10);
            yield return new WaitForSeconds(10);

            SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Prepare>"), MessageBox.MessageType.Info, 2, 15);
            yield return new WaitForSeconds(15);
        }

        for(int i = 0; i < 10; i++) {
            // All ten numbers, from 10 down to 1, are passed to MessageBox in the same frame,
            // followed by one 10-second wait.
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage((10-i).ToString(), MessageBox.MessageType.Big, 0.7f, 0.3f);
        }
        yield return new WaitForSeconds(10);

        Singleton<Dispather>.GetInstance().Respawner.SetFastSpawn();

        WaveCounter++;
    }

    private void ShowWaveCounter() {
        if(Singleton<Levels_Manager>.GetInstance().currentLevel.isArena) {
            SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Wave>") + " " + WaveCounter, MessageBox.MessageType.Info, 2, 0.3f);
        }
    }

    private IEnumerator SetTimerGoal(int goal) {
        if(Singleton<Levels_Manager>.GetInstance().currentLevel.isArena) {
            yield return Countdown();
        }

        yield return null;

        // The goal counts from the current statistics; for example, starting at time 40 with a
        // goal of 60, it completes at 100.
        StartTimeGoal = Singleton<StatisticsManager>.GetInstance().time;
        hasTimeGoal = true;
        TimeGoal = goal;

        ShowWaveCounter();

        SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Survive>") + " " + TimeGoal + " " + Singleton<LocalizationManager>.GetInstance().Localize("<Seconds>"), MessageBox.MessageType.Warning, 2, 0.3f);
    }

    void SetFragGoal(float goal) {
        StartCoroutine(SetFragGoal((int)goal));
    }

    private IEnumerator SetFragGoal(int goal) {
        if(Singleton<Levels_Manager>.GetInstance().currentLevel.isArena) {
            yield return Countdown();
        }

        StartKillsGoal = Singleton<StatisticsManager>.GetInstance().Kills;
        hasKillsGoal = true;
        KillsGoal = goal;

        ShowWaveCounter();

        SingletonTemporary<MessageBox>.GetInstance().ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<Kill>") + " " + KillsGoal + " " + Singleton<LocalizationManager>.GetInstance().Localize("<zombies>"), MessageBox.MessageType.Warning, 2, 0.3f);
    }

    void UpdateUI() {
        // While a go-to target is active, both goal displays are hidden.
        if(Target != null) {
            TimeIcon.SetActive(false);
            TimeText.gameObject.SetActive(false);

            KillIcon.SetActive(false);
            KillText.gameObject.SetActive(false);

            return;
        }
        TimeIcon.SetActive(hasTimeGoal);
        TimeText.gameObject.SetActive(hasTimeGoal);
        TimeText.text = (TimeGoal - (Singleton<StatisticsManager>.GetInstance().time - StartTimeGoal)).ToString();

        KillIcon.SetActive(hasKillsGoal);
        KillText.gameObject.SetActive(hasKillsGoal);
        KillText.text = (KillsGoal - (Singleton<StatisticsManager>.GetInstance().Kills - StartKillsGoal)).ToString();
    }

    //-------------------------------------------------------
    void CheckGoals() {
        // GoalComplete clears both flags, so even if kills and time are both met on the same
        // update, NextStep is called only once.
        if(hasKillsGoal && Singleton<StatisticsManager>.GetInstance().Kills >= StartKillsGoal + KillsGoal) {
            GoalComplete();
        }

        if(hasTimeGoal && Singleton<StatisticsManager>.GetInstance().time >= StartTimeGoal + TimeGoal) {
            GoalComplete();
        }
    }

    public void GoalComplete() {
        hasKillsGoal = false;
        hasTimeGoal = false;

        SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
    }

    /// <summary>
    /// Clearing Target also makes Navigator hide its arrow.
    /// </summary>
    void TargetReach() {
        TriggerSign.SetActive(false);
        Target = null;
        SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
    }

    void Update() {
        CheckTarget();
    }

    void CheckTarget() {
        // Squared distances are compared to avoid a square root: within 3 units means below 9.
        if(Target != null && Vector3.SqrMagnitude(Camera.main.transform.position - Target.position) < Threshold * Threshold) {
            TargetReach();
        }
    }
}
