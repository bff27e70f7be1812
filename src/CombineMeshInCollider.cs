/*
 * Declares a component type with no fields, methods or behaviour of its own.
 */
using UnityEngine;

public class CombineMeshInCollider : MonoBehaviour
{
}
