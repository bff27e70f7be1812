/*
 * Serializable bundle of script entries and dialogue entries, saved and loaded through
 * BinarySerializer as a single object.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BinaryGameScript
{
    public List<ScriptEditor.Script> Script = new List<ScriptEditor.Script>();
    public List<ScriptEditor.DialogueEntry> Dialogues = new List<ScriptEditor.DialogueEntry>();
}
