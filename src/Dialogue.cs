/*
 * Shows one modal dialogue line. ShowDialogue looks up the actor's name and sprite in ActorList,
 * fills the panel, shows either the OK button or the Next and Skip pair, and pauses time at scale
 * 0. OK and Skip close the panel, restore time scale 1 and hand control back to ScriptEditor,
 * either advancing to the next step or skipping the dialogue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Dialogue : Singleton<Dialogue>
{
    #region variablels

    #region Ui elements of dialogue
    public GameObject DualogueObject;
    public Image ActorIamge;
    public Text ActorName;
    public Text Message;
    public GameObject OkButton;
    public GameObject NextButton;
    public GameObject SkipButton;
    #endregion

    #region enums
    [System.Serializable]
    public enum Actors { SarahDirt, SarahDirtAgressive, SarahDirtTaunt, SarahClean, DrHiggs, KobyParker, Logo, BrianJones }
    #endregion

    #region structure
    [System.Serializable]
    public class Actor
    {
        public string ActorName;
        public Actors ActorID;
        public Sprite ActorSprite;
    }
    #endregion

    #region all actors data
    [SerializeField]
    public List<Actor> ActorList = new List<Actor>();
    #endregion

    #endregion
    
    #region function
    /// <summary>
    /// get ready for the next line of dialogue
    /// </summary>
    /// <param name="actor">the character you want to use</param>
    /// <param name="message">what the character will say</param>
    /// <param name="DialogueNext">should the "next" button be displayed</param>
    public void ShowDialogue(Actors actor, string message, bool DialogueNext = false)
    {
        // Sounds play by sending PlaySound with a clip name to the main camera's components, so
        // some component there must handle that message.
        Camera.main.SendMessage("PlaySound", "Bell");
        Actor currentActor = null;
        // The loop does not stop at the first match, so if several entries share an ID, the last
        // one is used.
        for(int i = 0; i < ActorList.Count; i++)
        {
            if(ActorList[i].ActorID == actor)
            {
                currentActor = ActorList[i];
            }
        }
        // An unknown actor is logged and the method returns before the panel is shown or time is
        // paused.
        if(currentActor == null)
        {
            Singleton<Dispather>.GetInstance().Logger.WriteLog("Cannot find ", actor.ToString(), " actor");
            return;
        }
        ActorIamge.sprite = currentActor.ActorSprite;
        ActorName.text = currentActor.ActorName;
        Message.text = message;
        // A line with DialogueNext shows Next and Skip instead of OK, and those buttons lead to
        // different ScriptEditor calls.
        OkButton.SetActive(!DialogueNext);
        NextButton.SetActive(DialogueNext);
        SkipButton.SetActive(DialogueNext);
        DualogueObject.SetActive(true);
        Singleton<TimeController>.GetInstance().SetTimeScale(0);
    }

    public void OK()
    {
        Camera.main.SendMessage("PlaySound", "Dialogue");
        DualogueObject.SetActive(false);
        Singleton<TimeController>.GetInstance().SetTimeScale(1, true);
        SingletonTemporary<ScriptEditor>.GetInstance().NextStep();
    }

    // its next button, but with other call
    public void Skip()
    {
        Camera.main.SendMessage("PlaySound", "Dialogue");
        DualogueObject.SetActive(false);
        Singleton<TimeController>.GetInstance().SetTimeScale(1, true);
        SingletonTemporary<ScriptEditor>.GetInstance().SkipDialogue();
    }
    #endregion
}
