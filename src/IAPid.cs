/// <summary>
/// Store SKUs: each name is the product ID the shop sells, and weapons are matched on ToString().
/// scope_none is 0, so a default value names no real item. Sight SKUs are "scope_" plus a
/// Weapon.SightType name.
/// </summary>
public enum IAPid
{
    scope_none,
    scope_optical,
    scope_iron,
    scope_cp70301,
    scope_pdp2st,
    scope_acog,

    defaultLightWeapon,
    defaultHeavyWeapon,
    defaultGrenade,
    defaultMedkit,

    attachment_silencer,
    attachment_laser_pointer,
    attachment_grenade_launcher,

    weapon_pt_dual,
    weapon_smg_compact,
    weapon_sg_pump,
    weapon_mg_l86a1,
    weapon_sr_sr25,
    weapon_ex_bow,
    weapon_ml_machete,
    weapon_ml_chainsaw
}
