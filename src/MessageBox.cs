/*
 * Shows short on-screen messages one at a time from a queue and offers one-shot tutorial tips
 * built on it. ShowMessage works out from queueEnd when a new message may start and schedules Show
 * with Invoke; Show displays the head of Messages and schedules Hide, which removes it. Each tip
 * method queues a localized message only while the tutorial setting is on and, unless forced, only
 * once per flag. Start queues the opening tips one second after the component starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MessageBox : SingletonTemporary<MessageBox> {


    /// <summary>
    /// Default timing: a message stays 2 s, then the queue waits 0.3 s before the next one.
    /// </summary>
    const float DefaultShowTime = 2f;
    const float DefaultDelayTime = 0.3f;

    public Text UI;
    public GameObject Handler;

    public GameObject Info, Warning, Done;
    public GameObject BigMessage;
    public Text BigMessageText;

    // перечисление типов сообщений
    public enum MessageType
    {
        TextOnly,
        Info,
        Warning,
        Done,
        Big
    }

    // класс сообщения
    public class Message
    {
        public string MessageText;
        public float MessageShowTime;
        public float MessageDelayAfter;
        public MessageType mtype;
        public Message (string MessageText, float MessageShowTime, float MessageDelayAfter, MessageType mtype)
        {
            this.MessageText = MessageText;
            this.MessageShowTime = MessageShowTime;
            this.mtype = mtype;
            this.MessageDelayAfter = MessageDelayAfter;
        }
    }

    /// <summary>
    /// Pending and showing messages in arrival order; index 0 is the one on screen.
    /// </summary>
    List<Message> Messages = new List<Message>();

    /// <summary>
    /// When the last queued message and the gap after it are over.
    /// </summary>
    float queueEnd;
    
    /// <summary>
    /// Reads only the head of the list. Scheduling puts each Show after the previous message's
    /// Hide, so the head is the message this call was scheduled for.
    /// </summary>
    void Show ()
    {
        UI.text = Messages[0].MessageText;

        // At most one icon stays on; TextOnly and Big turn all three off.
        Info.SetActive(Messages[0].mtype == MessageType.Info);
        Warning.SetActive(Messages[0].mtype == MessageType.Warning);
        Done.SetActive (Messages[0].mtype == MessageType.Done);

        // Big messages use their own panel instead of the regular handler.
        if (Messages[0].mtype != MessageType.Big)
            Handler.SetActive(true);
        else
        {
            BigMessageText.text = Messages[0].MessageText;
            BigMessage.SetActive(true);
        }

        // Countdown texts "10" to "1" make the main camera play the sound named by the same text
        // via SendMessage; any other text plays nothing.
        switch (Messages[0].MessageText)
        {
            case "10":
                Camera.main.SendMessage("PlaySound", "10");
                break;
            case "9":
                Camera.main.SendMessage("PlaySound", "9");
                break;
            case "8":
                Camera.main.SendMessage("PlaySound", "8");
                break;
            case "7":
                Camera.main.SendMessage("PlaySound", "7");
                break;
            case "6":
                Camera.main.SendMessage("PlaySound", "6");
                break;
            case "5":
                Camera.main.SendMessage("PlaySound", "5");
                break;
            case "4":
                Camera.main.SendMessage("PlaySound", "4");
                break;
            case "3":
                Camera.main.SendMessage("PlaySound", "3");
                break;
            case "2":
                Camera.main.SendMessage("PlaySound", "2");
                break;
            case "1":
                Camera.main.SendMessage("PlaySound", "1");
                break;
            default:
                break;

        }

        // Hide runs after the message's own show time; the gap after it is handled by the next
        // message's start delay.
        Invoke("Hide", Messages[0].MessageShowTime);
    }

    /// <summary>
    /// Clears both panels whatever the type, then drops the head so the next scheduled Show reads
    /// its own message.
    /// </summary>
    void Hide()
    {
        BigMessage.SetActive(false);
        Handler.SetActive(false);

        Messages.RemoveAt (0);
    }

    public void ShowMessage(string message, MessageType mtype = MessageType.TextOnly, float timer = DefaultShowTime, float delayafter = DefaultDelayTime)
    {
        // The start waits until everything queued has been shown, each with its gap after it. With
        // two default messages queued at once the new one starts at 2 × (2 + 0.3) = 4.6 s.
        float delay = Mathf.Max(0f, queueEnd - Time.time);
        // queueEnd moves past this message and its gap, so the next call is scheduled after both.
        queueEnd = Time.time + delay + timer + delayafter;

        Messages.Add(new Message(message, timer, delayafter, mtype));
        
        Invoke("Show", delay);
    }

    /// <summary>
    /// After one second the opening tips queue up in order; at default timing they start 2.3 s
    /// apart, so the fifth begins 9.2 s after the first.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        // Arena levels open with the movement tip, other levels with the stop tip.
        if (Singleton<Levels_Manager>.GetInstance().currentLevel.isArena)
            SingletonTemporary<MessageBox>.GetInstance().ShowMoveTip(false);
        else
            SingletonTemporary<MessageBox>.GetInstance().ShowStopTip(false);
        SingletonTemporary<MessageBox>.GetInstance().ShowAimTip(false);
        SingletonTemporary<MessageBox>.GetInstance().ShowFireTip(false);
        SingletonTemporary<MessageBox>.GetInstance().ShowArrowTip(false);
        SingletonTemporary<MessageBox>.GetInstance().ShowSettingsTip(false);
    }

    /// <summary>
    /// Tips follow the saved Tutorial setting as it stands at each call.
    /// </summary>
    private bool isTooltipEnabled()
    {
        return PlayerBinaryDataManager.SettingsData.Tutorial;
    }


    /// <summary>
    /// Each tip has its own flag, set the first time it is queued. A call with the setting off
    /// returns before the flag is set, so the tip can still appear once the setting is on; force
    /// shows it again after it was shown.
    /// </summary>
    private bool isMoveTipShowed = false;
    public void ShowMoveTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isMoveTipShowed && !force) { return; }
        isMoveTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipMove>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isStopTipShowed = false;
    public void ShowStopTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isStopTipShowed && !force) { return; }
        isStopTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipStop>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isAimTipShowed = false;
    public void ShowAimTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isAimTipShowed && !force) { return; }
        isAimTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipAim>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isFireTipShowed = false;
    public void ShowFireTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isFireTipShowed && !force) { return; }
        isFireTipShowed = true;
        // The fire tip's key is chosen by the AutoFire setting at the moment the tip is queued.
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize(PlayerBinaryDataManager.SettingsData.AutoFire ?  "<TipAutoFire>" : "<TipFire>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isSettingsTipShowed = false;
    public void ShowSettingsTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isSettingsTipShowed && !force) { return; }
        isSettingsTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipSettings>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isInteractTipShowed = false;
    public void ShowInteractTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isInteractTipShowed && !force) { return; }
        isInteractTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipInteract>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }
    private bool isMedkitTipShowed = false;
    public void ShowMedkitTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isMedkitTipShowed && !force) { return; }
        isMedkitTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipMedkit>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isGrenadeTipShowed = false;
    public void ShowGrenadeTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isGrenadeTipShowed && !force) { return; }
        isGrenadeTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipGrenade>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isSilenceTipShowed = false;
    public void ShowSilenceTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isSilenceTipShowed && !force) { return; }
        isSilenceTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipSilence>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isFlashlightTipShowed = false;
    public void ShowFlashlightTip(bool force=false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isFlashlightTipShowed && !force) { return; }
        isFlashlightTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipFlashlight>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    private bool isArrowTipShowed = false;
    public void ShowArrowTip(bool force = false)
    {
        if (!isTooltipEnabled()) { return; }
        if (isArrowTipShowed && !force) { return; }
        isArrowTipShowed = true;
        ShowMessage(Singleton<LocalizationManager>.GetInstance().Localize("<TipNavigation>"), MessageType.Info, DefaultShowTime, DefaultDelayTime);
    }

    static Dictionary<string, int>  wn;
}
