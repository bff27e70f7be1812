/*
 * Shows a rank as a stack of icons. Setting Value colours the first 1 to 5 child icons with the
 * material from StatisticsManager.GetLevelColor and hides the rest. Five values share each icon
 * count cycle, and spacing shrinks as the count grows.
 */
using UnityEngine;
using UnityEngine.UI;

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
		// Without a VerticalLayoutGroup the layout stays null.
		if (GetComponent<VerticalLayoutGroup>() != null) layout = GetComponent<VerticalLayoutGroup>();
	}

	private void UpdateIcon()
	{
		var material = StatisticsManager.GetInstance().GetLevelColor(_Value);
		int iconCount;
		// Values 1 to 25 give (Value - 1) % 5 + 1 icons: for example, 7 gives 2 and 25 gives 5.
		// Any other value, such as 0 or 26, gives 0 and hides every icon.
		switch (_Value)
		{
			case 1:
			case 6:
			case 11:
			case 16:
			case 21:
				iconCount = 1;
				break;
			case 2:
			case 7:
			case 12:
			case 17:
			case 22:
				iconCount = 2;
				break;
			case 3:
			case 8:
			case 13:
			case 18:
			case 23:
				iconCount = 3;
				break;
			case 4:
			case 9:
			case 14:
			case 19:
			case 24:
				iconCount = 4;
				break;
			case 5:
			case 10:
			case 15:
			case 20:
			case 25:
				iconCount = 5;
				break;
			default:
				iconCount = 0;
				break;
		}

		if (layout == null) GetLayout();

		// The raw spacing is -30 + 6 × count, clamped to between -20 and -10. Counts 0 and 1 give
		// -20, 3 gives -12, and 5 gives -10.
		layout.spacing = Mathf.Clamp(-30 + 6 * iconCount, -20, -10);
		var shown = 0;
		for (var c = 0; c < gameObject.transform.childCount; c++)
		{
			var icon = transform.GetChild(c).gameObject;
			// Turns on only the first iconCount children. Each child needs an SVGImage component.
			if (shown < iconCount)
			{
				icon.SetActive(true);
				icon.GetComponent<SVGImporter.SVGImage>().material = material;
				shown++;
			}
			else
			{
				icon.SetActive(false);
			}
		}
	}
}
