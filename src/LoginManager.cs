/*
 * Switches the player services panel between its signed-out and signed-in layouts and reconciles
 * scores when a player connects. OnEnable resets to the signed-out layout, subscribes Connected
 * and Disconnected, calls Connected directly if a session already exists, and binds the
 * login/logout and achievements signals. Connected shows the player panels, wipes local progress
 * if the player ID differs, and loads leaderboards. A successful load keeps the higher side's
 * scores; a failed load shows a message and logs out.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : MonoBehaviour
{
	[SerializeField] private GameObject AchievementsButton;
	[SerializeField] private GameObject ArenaTop;
	[SerializeField] private GameObject PlayersTop;
	[SerializeField] private GameObject UserInfo;
	[SerializeField] private GameObject Leaderboard;
	[Space(10)]
	[SerializeField] private GameObject Login;
	[SerializeField] private GameObject LoginTip;
	[SerializeField] private GameObject LogoutTip;
	[SerializeField] private RankIcon Icon;
	[SerializeField] private Text PlayerName;

	[SerializeField] private UpdatePanelSize SizeUpdater;

	/// <summary>
	/// These hold the scores last read or posted in OnLeaderBoardsLoaded.
	/// </summary>
	private int _playerScore;
	private int _arenaScore;

	[SuppressMessage("ReSharper", "UnusedMember.Local")]
	[SuppressMessage("ReSharper", "ArrangeTypeMemberModifiers")]
	private void OnEnable()
	{
		UserInfo.SetActive(false);
		Login.SetActive(true);
		AchievementsButton.SetActive(false);
		ArenaTop.SetActive(false);
		PlayersTop.SetActive(false);
		StatisticsManager.GetInstance().time = 0;

		Dispather.GetInstance().PlayerServices.Connected += Connected;
		Dispather.GetInstance().PlayerServices.Disconnected += Disconnected;
		// Covers a session that was already connected before this panel subscribed.
		if (Dispather.GetInstance().PlayerServices.AlreadyConnected())
		{
			Connected();
		}

		Dispather.GetInstance().Signal.AddListener(Signal.GPG_LoginLogout, LoginLogout);
		Dispather.GetInstance().Signal.AddListener(Signal.GPG_AchievementsShow, ShowAchievements);
	}

	private void LoginLogout()
	{
		Dispather.GetInstance().PlayerServices.LoginLogout();
	}

	private void ShowAchievements()
	{
		Dispather.GetInstance().PlayerServices.ShowAchievements();
	}

	private void Connected()
	{
		Dispather.GetInstance().Logger.WriteLog("Connected");
		// Each reference is null-checked, so any of these objects may be left unassigned.
		if (LoginTip != null) LoginTip.SetActive(false);
		if (LogoutTip != null) LogoutTip.SetActive(true);
		if (PlayerName != null) PlayerName.text = Dispather.GetInstance().PlayerServices.GetPlayerName();
		if (AchievementsButton != null) AchievementsButton.SetActive(true);
		if (ArenaTop != null) ArenaTop.SetActive(true);
		if (PlayersTop != null) PlayersTop.SetActive(true);
		if (UserInfo != null) UserInfo.SetActive(true);
		if (SizeUpdater != null) SizeUpdater.SetTransform();

		var pid = Dispather.GetInstance().PlayerServices.GetPlayerID();

		// PlayerData.PlayerName stores the player ID, not the display name. Any other stored ID
		// clears all local progress before the new ID is saved.
		if (PlayerBinaryDataManager.PlayerData.PlayerName != pid) // Player changed => clear old progress
		{
			Dispather.GetInstance().Logger.WriteLog("Player id not match - wipe all data");
			PlayerBinaryDataManager.ClearAllData();
			PlayerBinaryDataManager.PlayerData.PlayerName = pid;
		}

		// OnLeaderBoardsLoaded hides the loader. If neither callback arrives, the 20 s timeout in
		// PlayServices hides it.
		PlayServices.GetInstance().ShowLoader();
		Dispather.GetInstance().Leaderboards.LoadLeaderboards(OnLeaderBoardsLoaded, OnLeaderBoardsFailed); // Just reqeust callbacks
	}

	private void OnLeaderBoardsLoaded()
	{
		PlayServices.GetInstance().HideLoader();

		_playerScore = 0;
		_arenaScore = 0;

		// Get online data
		_playerScore = Dispather.GetInstance().Leaderboards.GetCurrentPlayerScore(LeaderboardID.PlayersTop);
		// Reads the online values before any local comparison.
		_arenaScore = Dispather.GetInstance().Leaderboards.GetCurrentPlayerScore(LeaderboardID.ArenaTop);
		Dispather.GetInstance().Leaderboards.PostScore(0, LeaderboardID.PlayersTop);
		Dispather.GetInstance().Leaderboards.PostScore(0, LeaderboardID.ArenaTop);

		// Compare offline score with online => takes higher score for display
		if (PlayerBinaryDataManager.PlayerData.XP > _playerScore || PlayerBinaryDataManager.PlayerData.Arena > _arenaScore) // Player make progress => update online
		{
			_playerScore = PlayerBinaryDataManager.PlayerData.XP;
			_arenaScore = PlayerBinaryDataManager.PlayerData.Arena;

			Dispather.GetInstance().Leaderboards.PostScore(_playerScore, LeaderboardID.PlayersTop);
			Dispather.GetInstance().Leaderboards.PostScore(_arenaScore, LeaderboardID.ArenaTop);
		}
		else
		{
			PlayerBinaryDataManager.PlayerData.XP = _playerScore;
			PlayerBinaryDataManager.PlayerData.Arena = _arenaScore;
		}

		// Display current rank with color
		if (Icon != null) Icon.Value = StatisticsManager.GetInstance().GetLevelByXP(_playerScore);
	}

	private void OnLeaderBoardsFailed()
	{
		Dispather.GetInstance().Native.ShowMessage("Connection required!", "Network connection required to use Google Play Games service in this game.");
		// Signs the player out after a failed load.
		Dispather.GetInstance().PlayerServices.Logout();
	}

	private void Disconnected()
	{
		if (AchievementsButton != null) AchievementsButton.SetActive(false);
		if (ArenaTop != null) ArenaTop.SetActive(false);
		if (PlayersTop != null) PlayersTop.SetActive(false);
		if (UserInfo != null) UserInfo.SetActive(false);
		// Also hides Leaderboard, which Connected never shows.
		if (Leaderboard != null) Leaderboard.SetActive(false);
		if (LoginTip != null) LoginTip.SetActive(true);
		if (LogoutTip != null) LogoutTip.SetActive(false);
	}
}
