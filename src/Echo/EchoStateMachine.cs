using UnityEngine;
using System.Collections.Generic;

namespace Echo
{
	/// <summary>
	/// The game's state machine. Each "SetStateTrigger" leads to a state, which becomes
	/// s_currentState and is announced with "EnterState"; triggers whose listeners wait for a flow
	/// signal also emit it. "Player Restart" emits none: the pause and results buttons that send it
	/// emit "PrepForGameRestart" and "StartGame" themselves. The hub creates it before
	/// "Initialization Complete".
	/// </summary>
	public class EchoStateMachine
	{
		public static string s_currentState = string.Empty;

		private static readonly Dictionary<string, string> s_triggerStates = new Dictionary<string, string>
		{
			{ "Initialization Complete", "TitleState" },
			{ "Play Game", "InGameState" },
			{ "Player Restart", "InGameState" },
			{ "Pause Game", "PauseState" },
			{ "Resume", "InGameState" },
			{ "Continue Game", "InGameState" },
			{ "Player Dieing", "PlayerDeathState" },
			{ "Go To Results", "ResultsState" },
			{ "Boss Defeated", "ResultsState" },
			{ "End Game", "EndGameState" },
			{ "End Game Complete", "TitleState" },
			{ "Quit", "TitleState" },
			{ "Enter Garage", "GarageState" },
			{ "Exit Garage", "TitleState" },
			{ "Coin Store", "CoinStoreState" },
		};

		public EchoStateMachine()
		{
			EchoSignalManager.Instance.SubscribeToSignal<string>("SetStateTrigger", OnSetStateTrigger);
		}

		private void OnSetStateTrigger(string trigger)
		{
			string state;
			if (!s_triggerStates.TryGetValue(trigger, out state))
				return;

			s_currentState = state;
			if (Debug.isDebugBuild)
			{
				Debug.Log("EchoStateMachine: " + trigger + " -> " + state);
			}
			EchoSignalManager.Instance.EmitSignal<string>("EnterState", state);

			switch (trigger)
			{
				case "Play Game":
					EchoSignalManager.Instance.EmitSignal("StartGame");
					break;
				case "Quit":
				case "End Game Complete":
					EchoSignalManager.Instance.EmitSignal("StopGame");
					break;
				case "Player Dieing":
					EchoSignalManager.Instance.EmitSignal("kPlayerDeathStart");
					EchoSignalManager.Instance.EmitSignal<string>("PlayerDeath", string.Empty);
					break;
			}
		}
	}
}
