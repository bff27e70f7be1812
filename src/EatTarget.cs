/*
 * Places an empty marker at this object's rendered center and hands it as an eat target to a
 * living, idle enemy entering the trigger, switching its unit to eating.
 */
using UnityEngine;

public class EatTarget : MonoBehaviour
{
    GameObject Target;

    // Start is called before the first frame update
    void Start()
    {
        Target = new GameObject();
        Target.transform.position = gameObject.GetComponent<Renderer>().bounds.center;
        // Parenting after positioning keeps the marker at the world-space bounds center, and it
        // then follows this object.
        Target.transform.parent = gameObject.transform;
    }

	private void OnTriggerEnter(Collider other)
	{
        if (other.tag == "Enemy")
        {
            AI_Agent_Enemy enemy = other.GetComponentInParent<AI_Agent_Enemy>();
            if (enemy.Health > 0 && enemy.CurrentTarget == null && enemy.EatTarget == null)
            {
                enemy.EatTarget = Target;
                enemy.GetUnit().SetEat();
            }
        }
    }
}
