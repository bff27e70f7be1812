/*
 * Flashlight that spends Clip as battery charge while lit. FlashlightOn sets isFiring, enables the
 * light and, if the component is active, starts Battery; FlashlightOff reverses this and stops all
 * coroutines. Battery moves collected Ammo into Clip, capped at ClipSize, and each second takes
 * one unit unless CollectableClipID is None. It refreshes the progress bar each second and turns
 * the light off once Clip reaches 0. The firing and reload overrides do nothing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Weapon_Flashlight : Weapon
{

    public Light Flashlight;
    public Image Progressbar;


    public void FlashlightOn()
    {
        // isFiring guards both switches, so a repeated On or Off call returns without changing
        // anything.
        if (isFiring)
            return;

        isFiring = true;
        Flashlight.enabled = true;

        if (isActiveAndEnabled)
            StartCoroutine(Battery());
    }

    public void FlashlightOff()
    {
        if (!isFiring)
            return;

        isFiring = false;
        Flashlight.enabled = false;
        StopAllCoroutines();
    }

    IEnumerator Battery()
    {
        if (Ammo > 0) //add battery power to tank (clip)
        {
            // Charge above the cap is dropped: Clip 90, Ammo 30, ClipSize 100 gives Clip 100 and
            // Ammo 0.
            Clip = Mathf.Clamp(Clip + Ammo, 0, ClipSize);
            Ammo = 0;
        }
        while (Clip > 0)
        {
            // Rechecked every second, so batteries collected while the light is on are added
            // without restarting the coroutine.
            if (Ammo > 0) //add battery power to tank (clip)
            {
                Clip = Mathf.Clamp(Clip + Ammo, 0, ClipSize);
                Ammo = 0;
            }

            yield return new WaitForSeconds(1);
            if (CollectableClipID != AmmoType.None)
                Clip--;
            OnAmmoCollected();
        }
        FlashlightOff();
    }

    protected override void OnAmmoCollected()
    {
        Progressbar.transform.parent.gameObject.SetActive(Ammo+Clip>0);
        // Fill is total charge over ClipSize * MaxClips, which is 100 after Init, so 40 units of
        // charge shows 0.4.
        Progressbar.fillAmount =(float)(Ammo + Clip) / (ClipSize * MaxClips);
    }
   

    protected override void LoadAmmoIntoClip(int count, int AmmoDecrement)
    {
    
    }

    protected override void Init()
    {
        CollectableClipID = AmmoType.Batteries;

        ClipSize = 100;
        MaxClips = 1;

        // Sets the bar once so it matches the starting charge before any battery is collected.
        OnAmmoCollected();
    }

    public override void CalculateWeaponParameters()
    {
    }

    protected override void AnimateStatAmmo()
    {
   
    }

    protected override void ReloadAnimation()
    {


    }

    protected override void FireNow()
    {


    }

    protected override void ReloadIfEmpty()
    {

    }
}
