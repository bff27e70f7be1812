using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Its handlers have empty bodies, so the buttons and the table do nothing yet.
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
	private List<GPGRow> _rows = new List<GPGRow>();
	private List<SetUIColor> _colors = new List<SetUIColor>();

	private void Awake()
	{
	}

	private void GetComponents()
	{
	}

	private void ResetTable()
	{
	}

	public void UpdatePlayersLeaderboard()
	{
	}

	private void OnPlayersLeaderBoardsLoaded()
	{
	}

	public void UpdateArenaLeaderboard()
	{
	}

	private void OnArenaLeaderBoardsLoaded()
	{
	}

	private void FillTable(LeaderboardID id)
	{
	}

	/// <summary>
	/// Each Set* method is public so a UI button can call it by name.
	/// </summary>
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	public void SetToday()
	{
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetWeek()
	{
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetAllTime()
	{
	}

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	public void SetFriends()
	{
	}

	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	public void SetAllUsers()
	{
	}

	private void UpdateCurrentLeaderboard()
	{
	}
}
