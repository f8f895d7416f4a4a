/*
 * Runs chaos mode: on each minute tick while IsOn, it plays a laugh, resets game speed and drops
 * chaos options as cards. With an identified Twitch connection, it draws TwitchRollNum distinct
 * options and opens a chat vote that counts down once per second; ReceiveVoteMessage keeps one
 * vote per user and FindWinningVote tallies them. Without Twitch, a single option is drawn. Chat
 * users can also claim a unit flag on either side, and level start and finish reset the vote
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Citizens.Managers.SoundManager;
using TwitchConnect;
using UnityEngine;

namespace SoltaVex.Citizens;

public class ChaosModeManager : MonoBehaviour
{
	public static ChaosModeManager instance;

	public bool IsOn;

	public List<ChaosOption> ChaosOptions = new List<ChaosOption>();

	public List<AudioClip> ChaosLaugh = new List<AudioClip>();

	public int TwitchRollNum = 3;

	public bool VoteEnabled;

	public int VoteTime;

	public int StartVoteTime = 35;

	public List<Vote> Votes = new List<Vote>();

	/// <summary>
	/// Tallies votes into one slot per drawn option and returns the most-voted index. Out-of-range
	/// votes are skipped, and a tie goes to the lower index because only a strictly higher count
	/// replaces it; with no votes the result is 0. Example: votes 1, 2, 2 with three options give
	/// counts [0,1,2] and result 2.
	/// </summary>
	public int FindWinningVote()
	{
		int[] voteCounts = new int[TwitchRollNum];
		foreach (Vote vote in Votes)
		{
			if (vote.VoteCast >= 0 && vote.VoteCast <= TwitchRollNum - 1)
			{
				voteCounts[vote.VoteCast]++;
			}
		}
		int highestCount = 0;
		int result = 0;
		for (int i = 0; i < voteCounts.Length; i++)
		{
			if (voteCounts[i] > highestCount)
			{
				highestCount = voteCounts[i];
				result = i;
			}
		}
		return result;
	}

	public void FindAllOptions()
	{
		ChaosOptions = WarlordsTools.GetAllInstances<ChaosOption>();
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// Keeps the parent object across scene loads, so the manager must sit under a parent
		// transform.
		UnityEngine.Object.DontDestroyOnLoad(base.transform.parent);
	}

	private void Start()
	{
		ActionsManager.instance.Game.OnLevelStartedCallback += StartChaosMode;
		ActionsManager.instance.Game.OnLevelFinishCallback += Cleanup;
		ActionsManager.instance.Time.OnMinuteTickCallback += RollChaos;
		// A saved Twitch_VoteTime preference overrides the serialized vote length.
		StartVoteTime = PlayerPrefs.GetInt("Twitch_VoteTime", StartVoteTime);
	}

	private void Update()
	{
		if (!Application.isEditor)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.F1))
		{
			RollChaos(0);
		}
	}

	private void RollChaos(int currentminute)
	{
		if (!IsOn)
		{
			return;
		}
		PlayChaosLaugh();
		Clock.Instance.ResetGameSpeed();
		// Draws from a copy, so removing drawn options leaves ChaosOptions intact and keeps the
		// Twitch draw free of repeats.
		List<ChaosOption> options = new List<ChaosOption>(ChaosOptions);
		if (TwitchOAuth.Instance && TwitchOAuth.Instance.isIdentified)
		{
			List<ChaosOption> drawnOptions = new List<ChaosOption>();
			for (int i = 0; i < TwitchRollNum; i++)
			{
				ChaosOption drawnOption = options.GetRandomElement<ChaosOption>();
				drawnOptions.Add(drawnOption);
				options.Remove(drawnOption);
			}
			ActionsManager.instance.Cards.CallOnChaosCardDrop(drawnOptions);
			VoteEnabled = true;
			VoteTime = StartVoteTime;
			// The string must match the VoteCountdown method name; it first fires after one
			// second, then every second.
			InvokeRepeating("VoteCountdown", 1f, 1f);
			ActionsManager.instance.Cards.CallOnChaosVoteStarted();
			Votes = new List<Vote>();
		}
		else
		{
			ChaosOption drawnOption = options.GetRandomElement<ChaosOption>();
			ActionsManager.instance.Cards.CallOnChaosCardDrop(new List<ChaosOption> { drawnOption });
		}
	}

	public void PlayChaosLaugh()
	{
		SoundManager.Instance.RandomSoundEffect(ChaosLaugh);
	}

	public void VoteCountdown()
	{
		// With VoteTime 35 the ticks report 34 down to 0, so voting closes after about 35 seconds.
		VoteTime--;
		ActionsManager.instance.Cards.CallOnChaosVoteTick(VoteTime);
		if (VoteTime <= 0)
		{
			CancelInvoke("VoteCountdown");
			VoteEnabled = false;
			ActionsManager.instance.Cards.CallOnChaosVoteFinished();
		}
	}

	public void ReceiveVoteMessage(int userId, string userMessage, object commandArgs)
	{
		if (!VoteEnabled)
		{
			return;
		}
		int result = 0;
		// Chat numbers are one-based, so "1" selects option 0. Unparsable text leaves 0, which
		// becomes -1 and is ignored, as is any number outside 1..TwitchRollNum.
		int.TryParse(userMessage, out result);
		result--;
		if (result < 0 || result >= TwitchRollNum)
		{
			result = -1;
		}
		if (result == -1)
		{
			return;
		}
		Vote vote = Votes.FirstOrDefault((Vote n) => n.UserId == userId);
		if (vote != null)
		{
			// A repeat voter moves their vote: listeners hear the old choice withdrawn before the
			// new one is announced.
			ActionsManager.instance.Cards.CallOnChaosVoteUserUnvoted(userId, vote.VoteCast);
			vote.VoteCast = result;
		}
		else
		{
			Votes.Add(new Vote
			{
				UserId = userId,
				VoteCast = result
			});
		}
		ActionsManager.instance.Cards.CallOnChaosVoteUserVoted(userId, result);
	}

	public void ReceiveJoinBattleMessage(int userId, string userMessage, object commandArgs)
	{
		if (NewBattlefield.Instance == null)
		{
			return;
		}
		TwitchLib.Client.Events.OnChatCommandReceivedArgs chatCommandArgs = commandArgs as TwitchLib.Client.Events.OnChatCommandReceivedArgs;
		// A user already attached to a named flag is ignored.
		if (NewBattlefield.Instance.NamedFlags.Any((Flag n) => n.TwitchId == userId))
		{
			return;
		}
		BattlePlayer battlePlayer = null;
		// "def" joins the player's side and "attack" the AI's; any other text does nothing.
		if (userMessage == "def")
		{
			battlePlayer = NewBattlefield.Instance.GetPlayerBattlePlayer();
		}
		else if (userMessage == "attack")
		{
			battlePlayer = NewBattlefield.Instance.GetAiBattlePlayer();
		}
		if (battlePlayer == null)
		{
			return;
		}
		List<Flag> flags = battlePlayer.OwnedFlags.ToList();
		// Buildings and caravans cannot take a viewer's name.
		flags.RemoveAll((Flag n) => n.UnitStats.IsBuilding || n.UnitStats.IsCaravan);
		if (flags.Count == 0)
		{
			// With no eligible flag the viewer waits in WaitingTwitchViewers; from here on,
			// commandArgs must be an OnChatCommandReceivedArgs to supply the username.
			NewBattlefield.Instance.WaitingTwitchViewers.Add(new AwaitingTwitchUser
			{
				Username = chatCommandArgs.Command.ChatMessage.Username,
				Id = userId,
				Player = battlePlayer
			});
			return;
		}
		// Only flags with an empty TwitchUsername are candidates; the null check covers the case
		// where none is picked.
		Flag randomFlag = flags.Where((Flag n) => n.TwitchUsername == "" && !n.UnitStats.IsBuilding).ToList().GetRandomElement();
		if (randomFlag != null)
		{
			randomFlag.GiveName(chatCommandArgs.Command.ChatMessage.Username, userId);
		}
	}

	private void OnDestroy()
	{
		ActionsManager.instance.Game.OnLevelStartedCallback -= StartChaosMode;
		ActionsManager.instance.Game.OnLevelFinishCallback -= Cleanup;
		ActionsManager.instance.Time.OnMinuteTickCallback -= RollChaos;
	}

	private void Cleanup()
	{
		CancelInvoke("VoteCountdown");
		VoteEnabled = false;
		Votes.Clear();
		// Also drops viewers still waiting for a flag, which StartChaosMode leaves alone.
		NewBattlefield.Instance.WaitingTwitchViewers.Clear();
	}

	private void StartChaosMode()
	{
		CancelInvoke("VoteCountdown");
		VoteEnabled = false;
		Votes = new List<Vote>();
	}
}
