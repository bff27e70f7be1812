/*
 * Keeps a list of interaction candidates that objects register and unregister, and makes the
 * interactable one nearest the main camera the current target, showing its localized description
 * and a use button. The interact signal, subscribed in InitOnAwake, either fires the current
 * target at once or, when the target has a fill time, runs Waiter to fill a progress image first.
 * The wait flag links these parts: Waiter sets it and ResetTimer clears it. While set, it blocks
 * repeated presses, and CheckTargets uses it to cancel a running fill through Drop. Every
 * successful SetTarget and every ClearTarget re-runs the selection, so the UI follows changes to
 * the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InteractionManager : SingletonTemporary<InteractionManager> {

    /// <summary>
    /// One registered candidate: the object to fire, its fill time in seconds, and the untranslated
    /// description key shown while it is current.
    /// </summary>
    public class iTarget
    {
        public InteractionTarget receiver;
        public string description;
        public float timer;
        public bool isGood;

        public iTarget(InteractionTarget Receiver, float Timer, string Description, bool IsGood)
        {
            receiver = Receiver;
            timer = Timer;
            description = Description;
            isGood = IsGood;
        }

    }
    /// <summary>
    /// Each receiver appears at most once, since SetTarget returns early for one already listed.
    /// </summary>
    List<iTarget> Targets = new List<iTarget>();

    public InteractionTarget CurrentTarget;

    float TimeToFill;

    [Header("UI")]
    public Button button;
    public Image Cog, Hand, Progress;
    public Text Description;
 
    /// <summary>
    /// True while a fill is running; it blocks new presses and keeps the button disabled until
    /// ResetTimer clears it.
    /// </summary>
    bool wait;

    float distance = 9000f, newdistance;
    int currentid = -1;

    private void InitOnAwake()
    {
        Singleton<Dispather>.GetInstance().Signal.AddListener(Signal.G_PlayerInteract, Interact);
    }

    public void Interact()
    {
        if (wait) return;
        // A fill time below Mathf.Epsilon fires at once; otherwise the fill starts only if this
        // component is active and enabled, as a coroutine cannot start on an inactive one.
        if (TimeToFill < Mathf.Epsilon)
            InteractNow();
        else if(isActiveAndEnabled) StartCoroutine(Waiter());
    }

    public void Drop()
    {
        StopAllCoroutines();
        ResetTimer();
        
        if(CurrentTarget!=null)CurrentTarget.Drop();
    }

    IEnumerator Waiter()
    {
        button.interactable = false;
        wait = true;
        var timer = TimeToFill;
        Hand.gameObject.SetActive(false);
        Cog.gameObject.SetActive(true);
        while (timer > 0)
        {
            // The fill grows from 0 to 1 as the timer runs down; with TimeToFill 2 and 0.5 s gone
            // it reads 1 − 1.5/2 = 0.25.
            Progress.fillAmount = (1f - timer/TimeToFill);
            timer -= Time.deltaTime;
            yield return null;
        }
        // The UI is reset before firing, so wait is already false when the target's Interact runs.
        ResetTimer();
        InteractNow();
    }

    void ResetTimer()
    {
        Progress.fillAmount = 0f;
        Hand.gameObject.SetActive(true);
        Cog.gameObject.SetActive(false);
        button.interactable = true;
        wait = false;
    }

    void InteractNow()
    {
        CurrentTarget.Interact(false);
    }

    public void SetTarget(InteractionTarget Target, float time, string text, bool isGood = true)
    {
        for (int a = 0; a < Targets.Count; a++)
            if (Targets[a].receiver == Target)
                return;

        Targets.Add(new iTarget(Target, time, text, isGood));

        CheckTargets();
    }
    public void ClearTarget(InteractionTarget Target)
    {
        for (int a = 0; a < Targets.Count; a++)
            if (Targets[a].receiver == Target)
                Targets.Remove(Targets[a]);
        CheckTargets();
    }

    void CheckTargets()
    {
        // Distances are squared, so the 9000 start value means a target more than about 94.9 units
        // from the main camera is not chosen; non-interactable ones are skipped whatever their
        // distance.
        distance = 9000f;
        currentid = -1;
        for (int a = 0; a < Targets.Count; a++)
        {
            newdistance = (Camera.main.transform.position - Targets[a].receiver.gameObject.transform.position).sqrMagnitude;
            if (newdistance < distance && Targets[a].receiver.Interactable)
            {
                currentid = a;
                distance = newdistance;
            }
        }
        if (currentid >= 0)
        {
            // A fill in progress on another target is dropped before the nearest one takes over.
            if (CurrentTarget != Targets[currentid].receiver && wait)
                Drop();
            CurrentTarget = Targets[currentid].receiver;

            ShowUI();
            TimeToFill = Targets[currentid].timer;
            Description.text = Singleton<LocalizationManager>.GetInstance().Localize (Targets[currentid].description);
            Progress.fillAmount = 0f;
        }
        else
        {
            // With no candidate left, the panel is hidden and any fill under way is cancelled.
            HideUI();

            if (wait) Drop();

        }
    }

    void ShowUI()
    {
        button.interactable = true;
        Progress.gameObject.SetActive(true);
        Hand.gameObject.SetActive(true);
    }

    void HideUI()
    {
        button.interactable = false;
        Description.text = string.Empty;
        Progress.gameObject.SetActive(false);
        Hand.gameObject.SetActive(false);
    }
}
