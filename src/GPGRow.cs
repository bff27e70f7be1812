/*
 * Drives one leaderboard row. Init finds the children named Position, Rank, Name and Score and
 * caches their components, and SetRow then writes into those cached components, so Init must run
 * first unless the fields are assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPGRow : MonoBehaviour
{
	public Text Position;
	public RankIcon Rank;
	public Text Name;
	public Text Score;

	public void Init() // Sets up entry with components
	{
		foreach (Transform o in transform)
		{
			if (o.name == "Position")
			{
				Position = o.gameObject.GetComponent<Text>();
			}
			if (o.name == "Rank")
			{
				Rank = o.gameObject.GetComponent<RankIcon>();
			}
			if (o.name == "Name")
			{
				Name = o.gameObject.GetComponent<Text>();
			}
			if (o.name == "Score")
			{
				Score = o.gameObject.GetComponent<Text>();
			}
		}
	}

	public void SetRow(string position, string name, int score, bool showrank) // Sets up every gs_row entry
	{
		Position.text = position;
		Name.text = name;
		// A negative score, such as the -1 that blanks rows, shows as empty text.
		Score.text = score < 0 ? string.Empty : score.ToString();
		// A value of 0 gives RankIcon an icon count of 0, so every icon is hidden.
		Rank.Value = showrank ? StatisticsManager.GetInstance().GetLevelByXP(score) : 0;
	}
}
