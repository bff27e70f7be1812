/*
 * A component holding a list of file extensions: scene, GUI skin and prefab by default.
 */
using UnityEngine;

public class LocalHistorySettings : MonoBehaviour
{
    public string[] FileExtensions = new string[] { ".unity", ".guiskin", ".prefab" };
}
