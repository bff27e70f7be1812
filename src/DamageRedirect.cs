/*
 * Forwards TakeDamage and Explosion messages to Receiver, with no error if Receiver lacks a
 * handler.
 */
using UnityEngine;

public class DamageRedirect : MonoBehaviour
{
    public GameObject Receiver;

	void TakeDamage(int value)
    {
        Receiver.SendMessage("TakeDamage", value, SendMessageOptions.DontRequireReceiver);
    }

    void Explosion(Vector3 target)
    {
        Receiver.SendMessage("Explosion", target, SendMessageOptions.DontRequireReceiver);
    }
}
