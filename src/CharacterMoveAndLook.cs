/*
 * Drives a first-person character each frame while its Rigidbody is kinematic. It reads the
 * movement and aim axes, moves the CharacterController, turns the body for yaw and the camera for
 * pitch, and sizes a four-arm crosshair from recent aim, move and fire activity. Mouse aim is
 * applied as increments each frame, while touch aim is applied as a smoothed offset from a
 * baseline captured when the right-side touch begins. LookAt starts a coroutine that takes over
 * the view, optionally in slow motion, then hands control back and rebases the touch baseline.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public class CharacterMoveAndLook : SingletonTemporary<CharacterMoveAndLook>
{
#region FPSController

    /// <summary>
    /// Length of each turn phase in LookAtIE, in units of its t counter; t advances by real seconds
    /// in slow motion and by two or three times scaled seconds otherwise.
    /// </summary>
    private const float LookAtTimer = 1f;
    /// <summary>
    /// Real seconds the view holds on the target in slow motion before turning back.
    /// </summary>
    private const float LookAtHoldTimer = 2f;
    private CharacterController controller;
    private GameObject mainCamera;
    /// <summary>
    /// Speed as it was at Awake; SpeedUp restores this value after SlowDown.
    /// </summary>
    private float SpeedCache;
    public float Speed = 4.0f;
    /// <summary>
    /// Pitch limit in degrees on either side of level, used by both ClampRotation overloads.
    /// </summary>
    public float VerticalClamp;
    public bool smooth;
    /// <summary>
    /// Raw axis values read at the start of each Update and used by Move, Rotate and Smooth in the
    /// same frame.
    /// </summary>
    private float MoveX,MoveY,AimX,AimY;
    private bool sampled;
    /// <summary>
    /// Touch baselines, the body yaw and camera pitch captured when a right-side touch begins;
    /// touch aim is added to these rather than accumulated.
    /// </summary>
    private float SampleY;
    private float SampleX;
    /// <summary>
    /// Per-pixel scales are computed once in Awake, so a later resize does not change them. On a
    /// 1920-wide screen XScale is 45/1920*0.25, about 0.0059. YScale is negative, so positive
    /// vertical input lowers the pitch angle.
    /// </summary>
    private float XScale;
    private float YScale;
    private Quaternion rotation;
    private bool isFalling;
    /// <summary>
    /// Drop height is measured once when the fall starts and is not updated during it; the damage
    /// is its square.
    /// </summary>
    private float FallDistance;
    private float FallTime;
    private RaycastHit Fall;
    private Rigidbody RB;

#endregion

#region Sight

    /// <summary>
    /// Recent scaled touch-aim samples, at most five, averaged by Smooth and cleared whenever a
    /// touch starts or ends.
    /// </summary>
    public List<Vector2> Values = new List<Vector2>();
    public float Sensitivity = 1.0f;
    private Vector2 SightOffset = Vector2.zero;
    public bool showsight = true;
    public RectTransform Up, Down, Left, Right;

    int _deltaAim;

    /// <summary>
    /// Each spread counter is clamped to 0..20 by its setter, so the per-frame increments and
    /// decrements in Move, Rotate and UpdateSight stop at the ends instead of running on.
    /// </summary>
    public int deltaAim
    {
        get { return _deltaAim; }
        set { _deltaAim = Mathf.Clamp(value, 0, 20); }
    }

    int _deltaMove;

    public int deltaMove
    {
        get { return _deltaMove; }
        set { _deltaMove = Mathf.Clamp(value, 0, 20); }
    }

    int _deltaFire;

    public int deltaFire
    {
        get { return _deltaFire; }
        set { _deltaFire = Mathf.Clamp(value, 0, 20); }
    }

    private float AimXCache, AimYCache;
    private bool shake;

    public float ShakeAmplitude = 0.1f;

    /// <summary>
    /// Shows or hides the crosshair arms, spaces them 8 pixels plus the current spread from the
    /// centre, and publishes half the spread as Weapon.AccuracyModifier.
    /// </summary>
    private void UpdateSight()
    {
        if (showsight)
        {
            if (!Up.gameObject.activeSelf)
            {
                Up.gameObject.SetActive(true);
            }
            if (!Down.gameObject.activeSelf)
            {
                Down.gameObject.SetActive(true);
            }
            if (!Left.gameObject.activeSelf)
            {
                Left.gameObject.SetActive(true);
            }
            if (!Right.gameObject.activeSelf)
            {
                Right.gameObject.SetActive(true);
            }
        }
        else
        {
            if (Up.gameObject.activeSelf)
            {
                Up.gameObject.SetActive(false);
            }
            if (Down.gameObject.activeSelf)
            {
                Down.gameObject.SetActive(false);
            }
            if (Left.gameObject.activeSelf)
            {
                Left.gameObject.SetActive(false);
            }
            if (Right.gameObject.activeSelf)
            {
                Right.gameObject.SetActive(false);
            }
        }

        // With the sight hidden, aim and move activity are ignored and only firing widens the
        // spread.
        int showint = showsight ? 1 : 0;

        // Example: deltaAim 5, deltaMove 20 and deltaFire 0 sum to 25 and clamp to 20, giving an
        // AccuracyModifier of 10 and arms 28 pixels out.
        int spread = Mathf.Clamp(deltaAim*showint + deltaMove*showint + deltaFire, 0, 20);

        Weapon.AccuracyModifier = spread / 2f;

        SightOffset = new Vector2(0, 8 + spread);
        Up.anchoredPosition = SightOffset;
        SightOffset = new Vector2(0, -8 - spread);
        Down.anchoredPosition = SightOffset;
        SightOffset = new Vector2(8 + spread, 0);
        Right.anchoredPosition = SightOffset;
        SightOffset = new Vector2(-8 - spread, 0);
        Left.anchoredPosition = SightOffset;

        // Fire spread decays by one per frame, and the setter stops it at zero.
        deltaFire--;



    }

#endregion
    void Awake()
    {
        SpeedCache = Speed;
        // Both settings events re-read the preferences. OnDestroy removes these handlers so the
        // events stop calling into a destroyed component.
        PlayerBinaryDataManager.UpdateData += UpdatePrefs;
        PlayerBinaryDataManager.UpdateUI += UpdatePrefs;
        RB = RB ?? GetComponent<Rigidbody>();
        controller = gameObject.GetComponent<CharacterController>();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        XScale = 45f / Screen.width * 0.25f;
        YScale = -30f / Screen.height * 0.25f;
        UpdatePrefs();
    }

    private void OnDestroy()
    {
        PlayerBinaryDataManager.UpdateData -= UpdatePrefs;
        PlayerBinaryDataManager.UpdateUI -= UpdatePrefs;
    }

    void UpdatePrefs()
    {
        // Smoothing is forced on whenever settings change, and sensitivity is the stored level
        // times 100.
        smooth = true;
        Sensitivity = PlayerBinaryDataManager.SettingsData.SensitivityLevel * 100f;
    }

    void Update()
    {
        // While the Rigidbody is not kinematic, input, movement, rotation and the crosshair are
        // all frozen.
        if (!RB.isKinematic)
        {
            return;
        }
        // Order matters here. Input is read first, SampleRotation captures the touch baseline
        // before Rotate uses it, and UpdateSight runs last so it sees this frame's counters.
        GetMoveData();
        GetAimData();
        Move();
        SampleRotation();
        Rotate();
        UpdateSight();
    }

    private void Move()
    {
        if (!InputAxisWrapper.EnableInput)
        {
            return;
        }
        // SimpleMove takes a world-space velocity and applies gravity itself, so it is still
        // called with zero when there is no input; this keeps the character falling and its
        // grounded state updated.
        if (Mathf.Abs(MoveX) > Mathf.Epsilon || Mathf.Abs(MoveY) > Mathf.Epsilon)
        {
            controller.SimpleMove(transform.TransformDirection((Vector3.forward*Speed*MoveY) + (Vector3.right*Speed*MoveX)));
        }
        else
        {
            controller.SimpleMove(Vector3.zero);
        }

        // Movement beyond a 0.2 dead zone widens the sight by one step per frame, so full spread
        // from moving alone builds over 20 frames.
        if (Mathf.Abs(MoveX) > 0.2f || Mathf.Abs(MoveY) > 0.2f)
        {
            deltaMove++;
        }
        else
        {
            deltaMove--;
        }
        

        //FallDamage
        if (!controller.isGrounded && !isFalling)
        {
            // Casts down up to 50 units; if nothing is hit, no fall is started.
            if (Physics.Raycast(new Ray(transform.position, -transform.up), out Fall, 50f))
            {
                FallDistance = Fall.distance;
                if (FallDistance > 2.5f)
                {
                    isFalling = true;
                    FallTime = 0.0f;
                }
            }
        }
        if (isFalling)
        {
            FallTime += Time.deltaTime;
        }
        if (controller.isGrounded && isFalling)
        {
            isFalling = false;
            // Drops shorter than half a second do no damage. Otherwise a 4-unit drop deals
            // (int)(4*4) = 16 through TakeDamage, which is ignored if no component handles it.
            if (FallTime > 0.5f)
            {
                gameObject.SendMessage("TakeDamage", (int)(FallDistance * FallDistance), SendMessageOptions.DontRequireReceiver);
            }
        }


    }

    public void StartShake()
    {
        shake = true;
    }

    public void StopShake()
    {
        shake = false;
    }

    private void Rotate()
    {
        if (!InputAxisWrapper.EnableInput)
        {
            return;
        }
        if (Mathf.Abs(AimX) > Mathf.Epsilon || Mathf.Abs(AimY) > Mathf.Epsilon)
        {
            // Smooth returns raw mouse deltas unless touch input is active.
            var value = Smooth();
            if (InputAxisWrapper.TouchInput)
            {
                // Touch sets absolute angles from the baseline plus the smoothed offset.
                transform.rotation = Quaternion.Euler(0, value.x + SampleX, 0);
                mainCamera.transform.localRotation = ClampRotation(value.y + SampleY);
            }
            else
            {
                // Mouse input is applied incrementally, scaled by XScale or YScale, by Sensitivity
                // and by 3.
                transform.Rotate(Vector3.up, (value.x*XScale*Sensitivity*3f));
                mainCamera.transform.localRotation = 
                    ClampRotation(mainCamera.transform.localRotation.eulerAngles.x,
                                  (mainCamera.transform.localRotation.eulerAngles.x + value.y*YScale*Sensitivity*3f));
            }
            
        }

        // A change of more than 2 from the cached aim value, or an active shake, widens the sight.
        // The cache moves only when that threshold is crossed, so gradual changes add up until
        // they pass it.
        if ((Mathf.Abs(AimX - AimXCache) > 2f || Mathf.Abs(AimY - AimYCache) > 2f) || shake)
        {
            deltaAim++;
            AimXCache = AimX;
            AimYCache = AimY;
        }
        else
        {
            deltaAim--;
        }

        if (shake)
        {
            // Shake adds a random world yaw and a random pitch of up to ShakeAmplitude degrees
            // each frame, on top of player input.
            transform.Rotate(Vector3.up, Random.Range(-ShakeAmplitude, ShakeAmplitude), Space.World);
            mainCamera.transform.Rotate(Vector3.left, Random.Range(-ShakeAmplitude, ShakeAmplitude));
        }

    }

    public void LookAt(Vector3 LookVector, bool slomo = true, bool lookback = true)
    {
        // Input and time scale are restored before StopAllCoroutines, because a LookAtIE stopped
        // partway through would otherwise leave input disabled and time slowed.
        InputAxisWrapper.EnableInput = true;
        Singleton<TimeController>.GetInstance().SetTimeScale(1f);
        if (isActiveAndEnabled)
        {
            StopAllCoroutines();
            StartCoroutine(LookAtIE(LookVector, slomo, lookback));
        }
    }

    /// <summary>
    /// Turns to face LookVector over one phase, optionally ramping time scale from 1 down to 0.1 (1
    /// - t*0.9). It then holds for two real seconds, ramps time back up and, if lookback is set,
    /// turns back to the starting pose. Input stays disabled throughout.
    /// </summary>
    IEnumerator LookAtIE(Vector3 LookVector, bool slomo, bool lookback)
    {
        InputAxisWrapper.EnableInput = false;
        float t = 0f;
        Quaternion thisRotationStart = transform.rotation;
        Quaternion cameraRotationStart = mainCamera.transform.localRotation;
        // Target yaw goes to the body and target pitch to the camera; the camera lerps from its
        // starting pitch with yaw and roll zeroed.
        Vector3 Look = Quaternion.LookRotation(LookVector - mainCamera.transform.position).eulerAngles;

        while (t < LookAtTimer)
        {
            if (slomo)
            {
                Singleton<TimeController>.GetInstance().SetTimeScale(1f - ((t)*(0.9f)));
            }
            transform.rotation = Quaternion.Lerp(thisRotationStart, Quaternion.Euler(0, Look.y, 0), (t)*(1f));
            mainCamera.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(cameraRotationStart.eulerAngles.x, 0, 0), Quaternion.Euler(Look.x, 0, 0), (t)*(1f));
            // In slow motion t counts real seconds because scaled time is slowed; otherwise
            // deltaTime*2 makes the turn take about half a second.
            t += slomo  ? Time.unscaledDeltaTime : Time.deltaTime*2f;
            yield return null;
        }
        // Snaps to the exact target, because the loop ends with t just below 1.
        transform.rotation = Quaternion.Euler(0, Look.y, 0);
        mainCamera.transform.localRotation = Quaternion.Euler(Look.x, 0, 0);

        SingletonTemporary<ScriptEditor>.GetInstance().NextStep();

        if (slomo)
        {
            Singleton<TimeController>.GetInstance().SetTimeScale(0.1f);
        }
        t = 0f;

        if (slomo)
        {
            while (t < LookAtHoldTimer)
            {
                t += slomo ? Time.unscaledDeltaTime : Time.deltaTime * 2f;
                yield return null;
            }
        }

        t = 0f;
        while (t < LookAtTimer)
        {
            if (slomo)
            {
                Singleton<TimeController>.GetInstance().SetTimeScale(0.1f + ((t)*(0.9f)));
            }
            if (lookback)
            {
                // Lerping with 1 - t runs the same path from the target back to the start.
                transform.rotation = Quaternion.Lerp(thisRotationStart, Quaternion.Euler(0, Look.y, 0), ((1 - t))*(1f));
                mainCamera.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(cameraRotationStart.eulerAngles.x, 0, 0), Quaternion.Euler(Look.x, 0, 0), ((1 - t))*(1f));
            }
            // Without slow motion the return takes about a third of a second.
            t += slomo ? Time.unscaledDeltaTime : Time.deltaTime * 3f;
            yield return null;
        }
        if (lookback)
        {
            transform.rotation = thisRotationStart;
            mainCamera.transform.localRotation = cameraRotationStart;
        }

        // Rebases the touch baseline on the final pose so a touch that is still held does not jump
        // back.
        SampleX = transform.rotation.eulerAngles.y;
        SampleY = mainCamera.transform.rotation.eulerAngles.x;

        InputAxisWrapper.EnableInput = true;
        if (slomo)
        {
            Singleton<TimeController>.GetInstance().SetTimeScale(1f);    
        }
    }

    Quaternion ClampRotation(float value, float newvalue)
    {
        // eulerAngles.x lies in 0..360. Below 180 the camera is pitched down and the new angle is
        // clamped to -V..V; otherwise it is pitched up and clamped to 360-V..360+V. With V = 60,
        // current 350 and new 290, the result is 300.
        return value < 180 ? Quaternion.Euler(Mathf.Clamp(newvalue, -VerticalClamp, VerticalClamp), 0, 0) : Quaternion.Euler(Mathf.Clamp(newvalue, 360 - VerticalClamp, 360 + VerticalClamp), 0, 0);
    }

    Quaternion ClampRotation(float newvalue)
    {
        // Same rule, but the range is chosen from the touch baseline SampleY instead of the
        // current pitch.
        return (SampleY < 180 ? Quaternion.Euler(Mathf.Clamp(newvalue, -VerticalClamp, VerticalClamp), 0, 0) : Quaternion.Euler(Mathf.Clamp(newvalue, 360 - VerticalClamp, 360 + VerticalClamp), 0, 0));
    }

    private void SampleRotation()
    {
        // Touch released: the baselines drop to zero and the samples are cleared.
        if (sampled && !InputAxisWrapper.RightTouch)
        {
            SampleX = 0;
            SampleY = 0;
            sampled = false;
            Values.Clear();
        }

        // Touch started: captures body yaw and camera world pitch as the baseline.
        if (!sampled && InputAxisWrapper.RightTouch)
        {
            SampleX = transform.rotation.eulerAngles.y;
            SampleY = mainCamera.transform.rotation.eulerAngles.x;
            sampled = true;
            Values.Clear();
        }
    }

    private Vector2 Smooth()
    {
        Vector2 result;
        if (smooth) //first average 5 values
        {
            // Keeps at most five samples by dropping the oldest before adding a new one.
            if (Values.Count >= 5)
            Values.RemoveAt(0);

            Values.Add(new Vector2(AimX * XScale * Sensitivity, AimY * YScale * Sensitivity));

            result = new Vector2(0, 0);
            int count = 0;
            for (int i = 0; i < Values.Count; i++)
            {
                // Weights run 1..n against a divisor of 1..n, so the newest sample counts most.
                result += Values[i] * (i + 1);
                count += (i + 1);
            }
            // With five samples the divisor is 15, so the newest sample contributes a third and
            // the oldest a fifteenth.
            result /= count;
        }
        else
        {
            result = new Vector2(AimX * XScale * Sensitivity, AimY * YScale * Sensitivity);
        }
        // For non-touch input the smoothed value is discarded and the raw axes are returned.
        if (!InputAxisWrapper.TouchInput)
        {
            result = new Vector2(AimX, AimY);
        }
        return result;
    }

    private void GetMoveData()
    {
        MoveX = InputAxisWrapper.GetAxis("Horizontal");
        MoveY = InputAxisWrapper.GetAxis("Vertical");
    }

    private void GetAimData()
    {
        AimX = InputAxisWrapper.GetAxis("Mouse X");
        AimY = InputAxisWrapper.GetAxis("Mouse Y");
    }

    private void AntiCheat()
    {
        if (transform.position.y>2.1f)
        {
            gameObject.SendMessage("TakeDamage", 1);
        }
    }

    public void SlowDown(float timer)
    {
        // Example: Speed 4 becomes 0.4 until SpeedUp runs after timer seconds. SpeedUp restores
        // the Awake value, not the value from before this call.
        Speed = Speed/10;
        Invoke("SpeedUp", timer);
    }

    void SpeedUp()
    {
        Speed = SpeedCache;
    }
}
