/*
 * Holds three inspector flags; this class itself never reads them.
 */
using UnityEngine;

public class GameDependentSwitcher : MonoBehaviour
{
    public bool ActiveInZD1, ActiveInZD2, EditorOnlyFlag;
}
