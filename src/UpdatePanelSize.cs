/*
 * Sizes a panel to fit its active children by multiplying the per-child size by their count, both
 * when enabled and when SetTransform is called. For example, size (0, 50) with 3 active children
 * gives (0, 150); activeSelf ignores whether a parent is active.
 */
using UnityEngine;

public class UpdatePanelSize : MonoBehaviour {

    public Vector2 size;
    private RectTransform rect;

    void OnEnable()
    {
        rect = GetComponent<RectTransform>();
        SetTransform();
    }

    public void SetTransform()
    {
        var activeChildren = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                activeChildren++;
            }
        }
        rect.sizeDelta = size * activeChildren;
    }
}
