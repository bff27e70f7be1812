/*
 * Turns presses and drags on a UI image into axis values in InputAxisWrapper. A press records the
 * touch point, each drag measures the pointer's offset from it, and Coordinates converts that
 * offset into Horizontal/Vertical for Movement or MouseX/MouseY for View. Start, move and end
 * events are raised along the way. Movement mode clamps the offset to radius, scales it to at most
 * unit length and shows a knob image, while View mode passes raw pixel offsets.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Image))]
[RequireComponent(typeof(RectTransform))]

public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler, IPointerUpHandler {
    public enum _ControllerType { Movement, View }
    public _ControllerType ControllerType;
    public bool ShowPointer;

    public event Action<Joystick, Vector2> OnStartJoystickMovement;
    public event Action<Joystick, Vector2> OnJoystickMovement;
    public event Action<Joystick> OnEndJoystickMovement;

    private RectTransform _touchZone;
    private Vector2 _resolutionCorrection;

    private Vector2 JoystickLocalPosition = Vector2.zero;
    private Vector2 Touch_Position;
    public RectTransform Pointer, Joystick_Image;
    /// <summary>
    /// Movement divides the offset by radius inside the circle and returns a unit vector at or past
    /// its edge. With radius 40, (20,0) gives (0.5,0) and (24,32) gives (0.6,0.8). View returns the
    /// offset in pixels, unclamped.
    /// </summary>
    public Vector2 Coordinates {
        get {
            if (ControllerType == _ControllerType.Movement) {
                if (JoystickLocalPosition.sqrMagnitude < radius * radius)
                    return JoystickLocalPosition / radius;
                else
                    return JoystickLocalPosition.normalized;
            }
            else if (ControllerType == _ControllerType.View) {
                return JoystickLocalPosition;
            }
            return Vector2.zero;
        }
    }
    public float radius = 40;

    void Start() {
        Init();
    }

    /// <summary>
    /// _resolutionCorrection is set to one here, so GetJoystickOffset uses pointer positions
    /// unscaled.
    /// </summary>
    void Init() {
        _touchZone = GetComponent<RectTransform>();
        _touchZone.pivot = Vector2.one * 0.5f;
        _resolutionCorrection = Vector2.one;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
        OnPointerDown(eventData);
    }

    void IDragHandler.OnDrag(PointerEventData eventData) {
        OnDrag(eventData);
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
        OnEndDrag();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
        OnPointerUp();
    }

    void OnPointerDown(PointerEventData eventData) {
        // A Movement joystick does nothing while keyboard input is enabled, while View joysticks
        // always respond. Every handler repeats this guard.
        if (!InputAxisWrapper.DisableKeyboardInput && ControllerType == _ControllerType.Movement)
            return;
        // Compound assignment only ever sets this joystick's own flag, so a Movement and a View
        // joystick held at once each keep theirs.
        InputAxisWrapper.LeftTouch |= (ControllerType == _ControllerType.Movement);
        InputAxisWrapper.RightTouch |= (ControllerType == _ControllerType.View);
        // The press point becomes the origin for every offset until the next press, so the first
        // offset computed below is zero.
        Touch_Position = new Vector2(eventData.position.x, eventData.position.y);
        if (ShowPointer) Joystick_Image.transform.position = Touch_Position;
        JoystickLocalPosition = GetJoystickOffset(eventData);
        if (OnStartJoystickMovement != null)
            OnStartJoystickMovement(this, Coordinates);
        UpdateAxis();
        UpdatePointer();
    }

    void OnDrag(PointerEventData eventData) {
        if (!InputAxisWrapper.DisableKeyboardInput && ControllerType == _ControllerType.Movement)
            return;
        JoystickLocalPosition = GetJoystickOffset(eventData);
        if (OnJoystickMovement != null)
            OnJoystickMovement(this, Coordinates);
        UpdateAxis();
        UpdatePointer();
    }

    /// <summary>
    /// Raises the end event but keeps the last offset; the axes return to zero only in OnPointerUp.
    /// </summary>
    void OnEndDrag() {
        if (!InputAxisWrapper.DisableKeyboardInput && ControllerType == _ControllerType.Movement)
            return;
        if (OnEndJoystickMovement != null)
            OnEndJoystickMovement(this);
        UpdateAxis();
        UpdatePointer();
    }

    void OnPointerUp() {
        if (!InputAxisWrapper.DisableKeyboardInput && ControllerType == _ControllerType.Movement)
            return;
        InputAxisWrapper.LeftTouch &= !(ControllerType == _ControllerType.Movement);
        InputAxisWrapper.RightTouch &= !(ControllerType == _ControllerType.View);
        // Zeroing before UpdateAxis and UpdatePointer resets the axes. Together with LeftTouch
        // cleared above, it also hides the Movement knob and base.
        JoystickLocalPosition = Vector2.zero;
        UpdateAxis();
        UpdatePointer();
    }
    void UpdateAxis() {
        if (ControllerType == _ControllerType.Movement) {
            InputAxisWrapper.Horizontal = Coordinates.x;
            InputAxisWrapper.Vertical = Coordinates.y;
        }
        if (ControllerType == _ControllerType.View) {
            InputAxisWrapper.MouseX = Coordinates.x;
            InputAxisWrapper.MouseY = Coordinates.y;
        }
    }
    void UpdatePointer() {
        if (ControllerType == _ControllerType.Movement) {
            if (JoystickLocalPosition == Vector2.zero && !InputAxisWrapper.LeftTouch) {
                Pointer.gameObject.SetActive(false);
                Joystick_Image.gameObject.SetActive(false);
            }
            else {
                if (!Joystick_Image.gameObject.activeSelf)
                    Joystick_Image.gameObject.SetActive(true);
                if (!Pointer.gameObject.activeSelf)
                    Pointer.gameObject.SetActive(true);
                // Coordinates is at most unit length, so the knob stays within half the base
                // image's height. A 100-high image at (0.6,0.8) places it at (30,40).
                Pointer.anchoredPosition = Coordinates * Joystick_Image.rect.height / 2;
            }
        }
    }

    Vector2 GetJoystickOffset(PointerEventData eventData) {
        Vector2 screenPos = new Vector2(eventData.position.x * _resolutionCorrection.x, eventData.position.y * _resolutionCorrection.y);
        Vector2 offset = screenPos - Touch_Position;
        // Only Movement offsets are clamped: (30,40) with radius 40 has squared length 2500 > 1600
        // and becomes (24,32).
        if (offset.sqrMagnitude > radius * radius && ControllerType == _ControllerType.Movement)
            offset = offset.normalized * radius;
        JoystickLocalPosition = offset;
        UpdateAxis();
        return offset;
    }
}
