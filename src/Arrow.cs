/*
 * Each time the arrow is enabled it is pushed along the main camera's forward direction. On its
 * first collision it freezes and parents itself to what it hit. If the object is tagged Enemy, it
 * also spawns a hit effect and sends Hit with 10000.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	public float Force = 300;
	Rigidbody rigid;
	bool Collide;
	public PhysicMaterial HitEffect;
	RaycastHit hit;
	void	OnEnable () {
		if (rigid == null) {
			rigid = GetComponent<Rigidbody> ();
		}
		rigid.isKinematic=false;
		rigid.AddForce( Camera.main.transform.forward*Force);
		Collide = false;

	}
	void	OnCollisionEnter(Collision  collision)
	{
		// The Collide flag makes only the first contact count until OnEnable resets it.
		if (Collide)
						return;
		Collide = true;
		rigid.isKinematic = true;
		rigid.velocity = Vector3.zero;
		rigid.angularVelocity = Vector3.zero;
		// Parenting keeps the stuck arrow moving with the object it hit.
		transform.parent = (collision.transform);
		if (collision.gameObject.CompareTag ("Enemy")) {
			// The effect spawns only if a ray of 1 unit forward finds a surface.
			if(Physics.Raycast(transform.position,transform.forward,out hit, 1f))
			Singleton<EffectManager>.GetInstance().InstantiateEffect(HitEffect,hit.point,-transform.forward,collision.transform);
			collision.gameObject.SendMessage ("Hit", 10000);
		}
	}
}
