using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows Value as up to five coloured icons. The level decides the colour.
/// </summary>
public class RankIcon : MonoBehaviour
{
	private int _Value;

	private VerticalLayoutGroup layout;

	public int Value
	{
		get { return _Value; }
		set
		{
			_Value = value;
			UpdateIcon();
		}
	}

	private void GetLayout()
	{
		if (GetComponent<VerticalLayoutGroup>() != null) layout = GetComponent<VerticalLayoutGroup>();
	}

	private void UpdateIcon()
	{
		var m = StatisticsManager.GetInstance().GetLevelColor(_Value);
		int i;
		// The icon count runs 1 to 5 and repeats every five levels: level 7 shows 2 and level 25
		// shows 5. Levels outside 1..25 show none.
		switch (_Value)
		{
			case 1:
			case 6:
			case 11:
			case 16:
			case 21:
				i = 1;
				break;
			case 2:
			case 7:
			case 12:
			case 17:
			case 22:
				i = 2;
				break;
			case 3:
			case 8:
			case 13:
			case 18:
			case 23:
				i = 3;
				break;
			case 4:
			case 9:
			case 14:
			case 19:
			case 24:
				i = 4;
				break;
			case 5:
			case 10:
			case 15:
			case 20:
			case 25:
				i = 5;
				break;
			default:
				i = 0;
				break;
		}

		if (layout == null) GetLayout();

		// -30 + 6 × count, clamped: 1 icon gives -20 and 5 icons give -10.
		layout.spacing = Mathf.Clamp(-30 + 6 * i, -20, -10);
		var j = 0;
		for (var c = 0; c < gameObject.transform.childCount; c++)
		{
			var o = transform.GetChild(c).gameObject;
			// Turns on only the first i children. Each child needs an SVGImage component.
			if (j < i)
			{
				o.SetActive(true);
				o.GetComponent<SVGImporter.SVGImage>().material = m;
				j++;
			}
			else
			{
				o.SetActive(false);
			}
		}
	}
}
