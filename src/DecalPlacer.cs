/*
 * From the context menu, casts a ray up to 10 units backward along -forward. On a hit, it moves
 * the object Delta in front of the surface and turns its forward axis to match the surface normal,
 * keeping its current up as the hint.
 */
using UnityEngine;

public class DecalPlacer : MonoBehaviour
{
    public float Delta = 0.005f;

    [ContextMenu("Place")]
    public void Place()
    {
        RaycastHit Hit;
        if (Physics.Raycast(transform.position, GetDirection(), out Hit, 10))
        {
            transform.position = Hit.point - GetDirection()*Delta;
            transform.LookAt(Hit.normal + Hit.point, GetUp());
        }
    }

    public Vector3 GetDirection()
    {
        return -transform.forward;
    }

    public Vector3 GetUp()
    {
        return transform.up;
    }
}
