/*
 * Colors an Image and/or Text on the same GameObject from a fixed palette entry and transparency
 * step chosen in the inspector. getColor turns the transparency step into an alpha and the palette
 * name into 0–255 channel values, which getColorFromFloats scales into Unity's 0–1 range. Awake is
 * empty, so colors change only when UpdateUIColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("DraveTec/SetUIColor &`")]
public class SetUIColor : MonoBehaviour
{

    public enum UIColor { MainColor, BlackColor, WhiteColor, RedColor, GreenColor, OrangeColor, CyanColor, GrayColor }
    public enum UITransparency { _100, _75, _50, _25, _10, _0 }

    public UIColor ElementColor;
    public UITransparency ElementTransparency;


    void Awake()
    {


    }

    /// <summary>
    /// Either component may be missing. Each one present gets the same color, and if neither is
    /// present the call does nothing.
    /// </summary>
    public void UpdateUIColor()
    {
        Image im = GetComponent<Image>();

        if (im != null)
        {
            im.color = getColor(ElementColor, ElementTransparency);
        }

        Text tx = GetComponent<Text>();

        if (tx != null)
        {
            tx.color = getColor(ElementColor, ElementTransparency);
        }
    }



    Color getColor(UIColor uicolor, UITransparency uitransparency)
    {
        float alpha = 1;
        // The _N names give alpha as a percentage, so _75 yields 0.75 and _0 is fully transparent.
        // Alpha starts at 1 in case no case matches.
        switch (uitransparency)
        {
            case UITransparency._100:
                alpha = 1;
                break;

            case UITransparency._75:
                alpha = .75f;
                break;

            case UITransparency._50:
                alpha = .5f;
                break;

            case UITransparency._25:
                alpha = .25f;
                break;

            case UITransparency._10:
                alpha = .1f;
                break;

            case UITransparency._0:
                alpha = 0;
                break;
        }



        switch (uicolor)
        {
            case UIColor.MainColor:
                return getColorFromFloats(250, 220, 20, alpha);
            case UIColor.OrangeColor:
                return getColorFromFloats(250, 165, 25, alpha);
            case UIColor.WhiteColor:
                return getColorFromFloats(255, 255, 255, alpha);
            case UIColor.BlackColor:
                return getColorFromFloats(0, 0, 0,alpha);
            case UIColor.RedColor:
                return getColorFromFloats(255, 0, 0,alpha);
            case UIColor.GreenColor:
                return getColorFromFloats(0, 255, 0,alpha);
            case UIColor.CyanColor:
                return getColorFromFloats(0, 255, 255,alpha);
            case UIColor.GrayColor:
                return getColorFromFloats(50, 50, 50,alpha);
            // No declared enum value reaches this branch. An out-of-range cast value falls back to
            // opaque white and ignores the chosen transparency.
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Divides each channel by 255, so MainColor's 250, 220, 20 becomes about 0.98, 0.86, 0.08.
    /// Alpha passes through unchanged.
    /// </summary>
    Color getColorFromFloats(float r, float g, float b, float a)
    {
        return new Color(r / 255, g / 255, b / 255, a);
    }


}
