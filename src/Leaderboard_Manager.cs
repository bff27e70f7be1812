/*
 * Every button handler changes _current, _timeSpan or _group and then calls
 * UpdateCurrentLeaderboard. That method shows the table, recolours the five buttons, blanks all
 * rows and asks Dispather.Leaderboards to load the list. The load callback then reads the top
 * entries for the same span and group and writes them into rows in order. Rows and colour
 * components are gathered once in Awake, so the Table children and buttons must exist by then.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a top list through Dispather.Leaderboards and fills the GPGRow rows of Table. The time span and
/// group buttons choose which list; the selected button is coloured.
/// </summary>
public class Leaderboard_Manager : MonoBehaviour
{
	private const string D = "Leaderboard_Manager ";

	[SerializeField] private GameObject Table;
	[SerializeField] private GameObject TopPlayersTitle;
	[SerializeField] private GameObject TopArenaTitle;
	[SerializeField] private Button Today;
	[SerializeField] private Button Week;
	[SerializeField] private Button AllTime;
	[SerializeField] private Button Friends;
	[SerializeField] private Button Global;
	/// <summary>
	/// The row count is also how many entries each load and read requests.
	/// </summary>
	private List<GPGRow> _rows = new List<GPGRow>();
	private List<SetUIColor> _colors = new List<SetUIColor>();
	private LeaderboardID _current = LeaderboardID.PlayersTop;
	/// <summary>
	/// The initial selection is AllTime with Global.
	/// </summary>
	private string _timeSpan = "AllTime";
	private string _group = "Global";

	private void Awake()
	{
		GetComponents();
	}

	private void GetComponents()
	{
		// Passing true also collects rows on inactive objects.
		_rows.AddRange(Table.GetComponentsInChildren<GPGRow>(true));
		_rows.ForEach(r => r.Init());
		// This order must match the selected array in UpdateCurrentLeaderboard, where colour i
		// follows flag i.
		foreach (var b in new[] { Today, Week, AllTime, Friends, Global })
		{
			_colors.Add(b.GetComponent<SetUIColor>());
		}
	}

	private void ResetTable()
	{
		// A score of -1 with no rank shows an empty row with every rank icon hidden.
		_rows.ForEach(r => r.SetRow(string.Empty, string.Empty, -1, false));
	}

	public void UpdatePlayersLeaderboard()
	{
		_current = LeaderboardID.PlayersTop;
		UpdateCurrentLeaderboard();
	}

	private void OnPlayersLeaderBoardsLoaded()
	{
		FillTable(LeaderboardID.PlayersTop);
	}

	public void UpdateArenaLeaderboard()
	{
		_current = LeaderboardID.ArenaTop;
		UpdateCurrentLeaderboard();
	}

	private void OnArenaLeaderBoardsLoaded()
	{
		FillTable(LeaderboardID.ArenaTop);
	}

	/// <summary>
	/// Entries may be null (a backend without data); their rows stay blank. Rank icons show for the XP list only.
	/// </summary>
	private void FillTable(LeaderboardID id)
	{
		var top = Dispather.GetInstance().Leaderboards.GetTop(id, _rows.Count, _timeSpan, _group);
		// Bounded by both lengths. For example, 10 rows and 4 entries fill rows 0 to 3 and leave
		// the other 6 blank from ResetTable.
		for (var i = 0; i < _rows.Count && i < top.Length; i++)
		{
			if (top[i] != null)
			{
				// Positions are 1-based, so the first entry shows "1".
				_rows[i].SetRow((i + 1).ToString(), top[i].Name, top[i].Score, id == LeaderboardID.PlayersTop);
			}
		}
	}

	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	public void SetToday()
	{
		_timeSpan = "Today";
		UpdateCurrentLeaderboard();
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetWeek()
	{
		_timeSpan = "Week";
		UpdateCurrentLeaderboard();
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetAllTime()
	{
		_timeSpan = "AllTime";
		UpdateCurrentLeaderboard();
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetFriends()
	{
		_group = "Friends";
		UpdateCurrentLeaderboard();
	}

	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	public void SetAllUsers()
	{
		_group = "Global";
		UpdateCurrentLeaderboard();
	}

	private void UpdateCurrentLeaderboard()
	{
		Table.SetActive(true);
		TopPlayersTitle.SetActive(_current == LeaderboardID.PlayersTop);
		TopArenaTitle.SetActive(_current == LeaderboardID.ArenaTop);
		// Each setter keeps one span and one group among the known strings. For example, after
		// SetWeek with Global, Week and Global get MainColor and the other three get WhiteColor.
		var selected = new[] { _timeSpan == "Today", _timeSpan == "Week", _timeSpan == "AllTime", _group == "Friends", _group == "Global" };
		for (var i = 0; i < _colors.Count; i++)
		{
			_colors[i].ElementColor = selected[i] ? SetUIColor.UIColor.MainColor : SetUIColor.UIColor.WhiteColor;
			_colors[i].UpdateUIColor();
		}
		// Blanks stale entries from the previous list, both while the load is running and when
		// fewer entries come back.
		ResetTable();
		// The two callbacks differ only in which id they pass to FillTable.
		if (_current == LeaderboardID.PlayersTop)
		{
			Dispather.GetInstance().Leaderboards.LoadTopScores(_current, _rows.Count, OnPlayersLeaderBoardsLoaded, _timeSpan, _group);
		}
		else
		{
			Dispather.GetInstance().Leaderboards.LoadTopScores(_current, _rows.Count, OnArenaLeaderBoardsLoaded, _timeSpan, _group);
		}
	}
}
