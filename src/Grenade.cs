/*
 * Throws a physics grenade along the main camera's forward direction each time it is enabled. It
 * detonates in one of three modes: when the object is disabled, on its first collision, or a set
 * time after it first collides and sticks to what it hit. Every detonation goes through
 * ExplodeGrenade, which reads the shared Origin field, so each path sets Origin before calling it.
 * The explosion posts an AI beacon, spawns an effect, and stamps holes on nearby concrete. It then
 * hides or messages the colliders on three layers inside ExplosionRadius.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grenade : MonoBehaviour {
    public enum _ExplosionType {
        OnDestroy,
        OnCollide,
        OnCollideTimer
    }

    
    public _ExplosionType ExplosionType;
    public float Force = 50;
    public float TorqueMin = 20;
    public float TorqueMax = 180;
    public float ExplosionRadius;

    public PhysicMaterial Explosion;
    public PhysicMaterial ExplosionHole;
    public PhysicMaterial HitEffect;
    private Rigidbody rigid;
    private RaycastHit hit;
    private Collider[] Overlap;
    private AudioSource Source;
    private List<GameObject> Exploded = new List<GameObject>();
    private Vector3 Origin;
    private bool Collide;

    /// <summary>
    /// Runs on every enable, so a pooled grenade is thrown again. Physics is turned back on,
    /// because the timer mode leaves the body kinematic. A push and a random spin between TorqueMin
    /// and TorqueMax on each axis are applied, and Collide is reset.
    /// </summary>
    private void OnEnable() {
        Source = GetComponent<AudioSource>();
        if(rigid == null) {
            rigid = GetComponent<Rigidbody>();
        }
        rigid.isKinematic = false;
        rigid.AddForce(Camera.main.transform.forward * Force);
        rigid.AddTorque(Random.Range(TorqueMin, TorqueMax), Random.Range(TorqueMin, TorqueMax), Random.Range(TorqueMin, TorqueMax));

        Collide = false;
    }

    //-------------------------------------------------------
    private void OnCollisionEnter(Collision collision) {
        // Only the first handled collision after enabling does anything, and the sound at the end
        // is skipped for later ones too.
        if(Collide) {
            return;
        }

        // Collide is set before the object is disabled, and OnDisable detonates only in OnDestroy
        // mode, so this path explodes exactly once.
        if(ExplosionType == _ExplosionType.OnCollide) {
            Collide = true;
            Origin = transform.position;
            ExplodeGrenade();
            gameObject.SetActive(false);
        }
        else
        if(ExplosionType == _ExplosionType.OnCollideTimer) {
            // The impact point gets a beacon of radius 15 with the flag true, unlike the false
            // passed by the fuse and explosion beacons.
            NewAI.GetInstance().AddBeacon(transform.position, 15, true);


            // An object tagged Enemy is sent Hit with 1 and shortens the fuse to 2 seconds;
            // anything else gets 5 seconds.
            if(collision.gameObject.CompareTag("Enemy")) {
                if(Physics.Raycast(transform.position, transform.forward, out hit, 1f)) {
                    EffectManager.GetInstance().InstantiateEffect(HitEffect, hit.point, -transform.forward, collision.transform);
                }
                collision.gameObject.SendMessage("Hit", 1);

                // A coroutine cannot start on an inactive object, so the fuse starts only while
                // this component is active and enabled.
                if(isActiveAndEnabled) {
                    StartCoroutine(RemoveByTime(2f));
                }
            } else {
                if(isActiveAndEnabled) {
                    StartCoroutine(RemoveByTime(5f));
                }
            }           

            // The grenade stops and becomes a child of what it hit, so it rides along with a
            // moving target until the fuse ends.
            Collide = true;
            rigid.isKinematic = true;
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
            transform.parent = collision.transform;
        }

        // In OnDestroy mode Collide is never set, so the sound restarts on every bounce.
        Source.Stop();
        if(Source.isActiveAndEnabled) {
            Source.Play();
        }
    }

    //-------------------------------------------------------
    private IEnumerator RemoveByTime(float timer) {
        // Origin is fixed when the fuse starts, so the later explosion happens at the impact
        // point, not where a carrying target has since moved.
        Origin = transform.position;
        NewAI.GetInstance().AddBeacon(Origin, ExplosionRadius, false);

        yield return new WaitForSeconds(timer);
        ExplodeGrenade();
        gameObject.SetActive(false);
    }

    //-------------------------------------------------------
    private void OnDisable() {
        // In OnDestroy mode, any deactivation counts as the detonation, at the current position.
        Origin = transform.position;

        if(ExplosionType == _ExplosionType.OnDestroy) {
            ExplodeGrenade();
        }
    }

    //-------------------------------------------------------
    private void ExplodeGrenade() {
        // The explosion beacon is five times the damage radius; for example, an ExplosionRadius of
        // 5 gives a beacon of 25.
        NewAI.GetInstance().AddBeacon(Origin, ExplosionRadius*5, false);

        EffectManager.GetInstance().InstantiateEffect(Explosion, Origin, Vector3.up, null);

        // Holes are placed only where six axis-aligned rays from Origin land, not across the whole
        // sphere.
        DrawDecals(Vector3.up);
        DrawDecals(Vector3.down);
        DrawDecals(Vector3.forward);
        DrawDecals(Vector3.back);
        DrawDecals(Vector3.left);
        DrawDecals(Vector3.right);

        Overlap = Physics.OverlapSphere(Origin, ExplosionRadius);
        // Exploded holds each GameObject once, so an object with several colliders in range is
        // handled only once.
        Exploded.Clear();
        for(int i = 0; i < Overlap.Length; i++) {
            int layer = Overlap[i].gameObject.layer;
            // Triggers, colliders on layers other than 11, 16 and 19, and objects already handled
            // are skipped.
            if(Overlap[i].isTrigger || (layer != 11 && layer != 16 && layer != 19) || Exploded.Contains(Overlap[i].gameObject)) continue;
            Exploded.Add(Overlap[i].gameObject);

            // Layer 19 objects are hidden and get an effect chosen by their collider's physic
            // material, facing from the object toward the blast. Other objects receive Explosion
            // with the origin, if they handle it.
            if(layer == 19) {
                Overlap[i].gameObject.SetActive(false);
                EffectManager.GetInstance().InstantiateEffect(Overlap[i].gameObject.GetComponent<Collider>().sharedMaterial, Overlap[i].gameObject.transform.position, Vector3.Normalize(Origin - Overlap[i].gameObject.transform.position), null);
            } else {
                Overlap[i].gameObject.SendMessage("Explosion", Origin, SendMessageOptions.DontRequireReceiver);
            }
        }
        // The grenade's own body is put to sleep after each explosion.
        rigid.Sleep();
    }

    //-------------------------------------------------------
    private void DrawDecals(Vector3 direction) {
        // A hole is placed only on a surface whose shared physic material is named Concrete and
        // that lies within ExplosionRadius. It is pulled back 0.01 along the ray so that it sits
        // just in front of the surface.
        if(Physics.Raycast(Origin, direction, out hit, ExplosionRadius) && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.name == "Concrete") {
            EffectManager.GetInstance().InstantiateEffect(ExplosionHole, hit.point - direction*0.01f, hit.normal, null, 10f);
        }
    }
}
