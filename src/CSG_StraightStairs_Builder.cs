/*
 * Declares an empty component with no fields or methods.
 */
using UnityEngine;
public class CSG_StraightStairs_Builder : MonoBehaviour {
}
