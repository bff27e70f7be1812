/*
 * Declares an empty component that requires a NavMeshAgent on its object.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class GoToTarget : MonoBehaviour
{
}
