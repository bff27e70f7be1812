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
        var i = 0;
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                i++;
            }
        }
        rect.sizeDelta = size * i;
    }
}
