/*
 * Bobs the hand up and down and sways its yaw while there is movement input, and eases both back
 * to rest when the input stops. Bob speed and height scale with input strength and with
 * Weapon.AccuracyModifier. Footstep sounds are timed to the troughs of the vertical bob. Nothing
 * runs while Booby is false.
 */
using UnityEngine;

public class HandBobbing : MonoBehaviour {
    public float Amplitude;
    public float Frequency;

    private Vector3 position;
    private float timer;
    private float timer2;
    private float hor;
    private float ver;
    private float freq;
    private float multiplier;
    private float deltay;
    private float roty;
    public Footsteps fs;
    public bool Booby = true;

    private float deltaycache1;
    private float deltaycache2;
    private int delay;

    void Update() {
        if(!Booby) {
            return;
        }

        hor = InputAxisWrapper.GetAxis("Horizontal");
        ver = InputAxisWrapper.GetAxis("Vertical");
        if(Mathf.Abs(hor) > Mathf.Epsilon || Mathf.Abs(ver) > Mathf.Epsilon) {
            timer2 = 0;
            // Only the x and z of the current position are kept, because y is replaced by the bob
            // value.
            position = transform.localPosition;
            timer += Time.deltaTime;
            // Input magnitude is doubled and clamped, so half-tilt or more gives full bob, in any
            // direction.
            multiplier = Mathf.Clamp((Mathf.Abs(ver) + Mathf.Abs(hor)) * 2, 0, 1);
            freq = Frequency * multiplier;
            // The caches shift every second frame, so cache2, cache1 and the current value are
            // samples two frames apart.
            if(delay >= 1) {
                deltaycache2 = deltaycache1;
                deltaycache1 = deltay;   
                delay = 0;
            } else {
                delay++;
            }
            // AccuracyModifier / 10 is clamped to the range 1 to 2 for speed but not for height. A
            // modifier of 10 gives speed factor 1 and height Amplitude; a modifier of 30 gives
            // speed factor 2 but a height of 3 × Amplitude.
            deltay = Mathf.Sin(timer * freq * Mathf.Clamp(Weapon.AccuracyModifier / 10, 1, 2));
            deltay *= Amplitude * Weapon.AccuracyModifier / 10;
            deltay *= multiplier;

            // A footstep fires when the cached sample is lower than both neighbours, i.e. at a
            // local minimum; tested only on the frame the cache shifts, so once per trough.
            if(delay == 0 && deltay - deltaycache1 > Mathf.Epsilon && deltaycache2 - deltaycache1 > Mathf.Epsilon) {
                fs.PlayFootStep();
            }


            transform.localPosition = new Vector3(position.x, deltay, position.z);


            // Yaw uses half the bob frequency, so there is one sway per two bobs. It is scaled by
            // Amplitude × 1000 and used as degrees.
            roty = Mathf.Sin(timer * (freq / 2) * Mathf.Clamp(Weapon.AccuracyModifier / 10, 1, 2));
            roty *= Amplitude * 1000 * Weapon.AccuracyModifier / 10;
            roty *= multiplier;


            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(transform.localRotation.eulerAngles.x, roty, transform.localRotation.eulerAngles.z), Time.deltaTime);
        } else {
            // timer2 rises by Frequency / 2 per second and serves as the lerp factor, so the hand
            // reaches rest within 2 / Frequency seconds. The bob timer keeps its value, so the
            // phase resumes where it left off.
            if(timer2 < 1f) {
                timer2 += Time.deltaTime * (Frequency / 2);

                transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, timer2);
                transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(transform.localRotation.eulerAngles.x, 0, transform.localRotation.eulerAngles.z), timer2);
            }
        }
    }
}
