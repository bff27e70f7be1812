using UnityEngine;

/// <summary>
/// Aiming down the sight: a zoom moves the current weapon under the camera so that its sight's
/// ZoomPivot sits at the camera, as Pivot does when the weapon is loaded; zooming out puts it back.
/// </summary>
public class ZoomControl : SingletonTemporary<ZoomControl>
{
    Weapon _weapon;
    bool _zoomed;
    Vector3 _restPosition;

    /// <summary>
    /// A zoom on the previous weapon ends when another is set.
    /// </summary>
    public Weapon CurrentWeapon
    {
        set
        {
            ZoomOut();
            _weapon = value;
        }
    }

    /// <summary>
    /// Zooms in only when the weapon carries a sight with a ZoomPivot.
    /// </summary>
    public void ZoomToggle()
    {
        if (_zoomed)
        {
            ZoomOut();
            return;
        }
        if (_weapon == null || _weapon.CurrentSight == null || _weapon.CurrentSight.ZoomPivot == null)
        {
            return;
        }
        Transform weapon = _weapon.transform;
        _restPosition = weapon.localPosition;
        weapon.localPosition -= weapon.parent.InverseTransformPoint(_weapon.CurrentSight.ZoomPivot.position);
        _zoomed = true;
    }

    public void ZoomOut()
    {
        if (!_zoomed)
        {
            return;
        }
        _weapon.transform.localPosition = _restPosition;
        _zoomed = false;
    }
}
