/*
 * Keeps flat shadow objects under a character's pelvis and ankles. Every frame it copies each
 * bone's horizontal position onto its shadow, at this object's height plus delta. Init finds the
 * six transforms by name among all children, inactive ones included. Until Init runs, either from
 * Awake when InitAtAwake is set or from a caller, Update moves nothing.
 */
using UnityEngine;

public class CharacterShadows : MonoBehaviour
{
    public bool InitAtAwake;
    private Transform Pelvis;
    private Transform PelvisShadow;
    private Transform Left_Leg;
    private Transform Left_Leg_Shadow;
    private Transform Right_Leg;
    private Transform Right_Leg_Shadow;
    private Transform[] Structure;
    [Range(0, 1)]
    public float delta = 0.15f;
    public string PelvisKey = "root hips";
    public string PelvisShadowKey = "Pelvis Shadow";
    public string LeftLegKey = "left ankle";
    public string LeftLegShadowKey = "Left Shadow";
    public string RightLegKey = "right ankle";
    public string RightLegShadowKey = "Right Shadow";

    // Use this for initialization
    void Awake()
    {
        if (InitAtAwake)
        {
            Init();
        }
    }

    public void Init()
    {
        // GetComponentsInChildren includes this object itself. When several names match a key, the
        // last match found wins.
        Structure = gameObject.GetComponentsInChildren<Transform>(true);
        foreach (var child in Structure)
        {
            if (CheckKey(PelvisKey, child.name))
            {
                Pelvis = child;
            }
            if (CheckKey(PelvisShadowKey, child.name))
            {
                PelvisShadow = child;
            }
            if (CheckKey(LeftLegKey, child.name))
            {
                Left_Leg = child;
            }
            if (CheckKey(LeftLegShadowKey, child.name))
            {
                Left_Leg_Shadow = child;
            }
            if (CheckKey(RightLegKey, child.name))
            {
                Right_Leg = child;
            }
            if (CheckKey(RightLegShadowKey, child.name))
            {
                Right_Leg_Shadow = child;
            }
        }
    }

    /// <summary>
    /// Matches when every space-separated word of key occurs in the name, in any order and
    /// case-sensitively, so "root hips" matches "hips_root". An empty key matches every name.
    /// </summary>
    bool CheckKey(string key, string objectname)
    {
        bool result = true;
        foreach (var s in key.Split(' '))
        {
            result &= objectname.Contains(s);
        }
        return result;
    }



    // Update is called once per frame
    void Update()
    {
        if (Pelvis != null && PelvisShadow != null)
        {
            SetShadowPosition(ref PelvisShadow, ref Pelvis);
        }
        if (Left_Leg != null && Left_Leg_Shadow != null)
        {
            SetShadowPosition(ref Left_Leg_Shadow, ref Left_Leg);
        }
        if (Right_Leg != null && Right_Leg_Shadow != null)
        {
            SetShadowPosition(ref Right_Leg_Shadow, ref Right_Leg);
        }
    }

    void SetShadowPosition(ref Transform shadow, ref Transform reference)
    {
        if (shadow == null || reference == null)
        {
            return;
        }
        // Only x and z follow the bone. The y value is pinned to the root's height plus delta, so
        // the shadow stays at a fixed height above the root.
        shadow.position = new Vector3(reference.position.x, transform.position.y + delta, reference.position.z);
    }
}
