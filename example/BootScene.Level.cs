// The level scene, which the start loads at boot (one scene object with the registrar, whose "Endless" mode's root is a
// scene instance of the endless mode's prefab map) with the title over it, and the start's `play` option: passes what
// the title hands over to (the daily gift, a new weapon, the upgrade tutorial), presses the title's Play, then plays 30 seconds as a player would (fire held in stretches, lane taps, missile taps, the special now and then),
// printing the run every 5 seconds, destroys the player's car, which the game-over graph (LoadLevel) takes on to the
// missions and results screens, and presses Done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Echo;

static partial class BootScene
{
	/// <summary>The level scene, loaded at boot under the title.</summary>
	public static void LoadLevel()
	{
		GameObject level = new GameObject("Level");
		level.SetActive(false);
		LevelSpecificPrefabMapRegistrar registrar = level.AddComponent<LevelSpecificPrefabMapRegistrar>();
		GameObject root = UnityEngine.Object.Instantiate(LevelMap.gameObject, level.transform);
		root.name = "Endless";
		Type modeType = typeof(LevelSpecificPrefabMapRegistrar).GetNestedType("GameMode", System.Reflection.BindingFlags.NonPublic);
		IList modes = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(modeType));
		object mode = Activator.CreateInstance(modeType);
		Set(mode, "m_id", "Endless");
		Set(mode, "m_root", root);
		modes.Add(mode);
		Set(registrar, "m_gameModes", modes);
		level.SetActive(true);
		EngineHost.Frames(5);
		// The title over the level, and again, without the HUD, each time the game comes back to the title state.
		ShowTitle();
		EchoSignalManager.Instance.SubscribeToSignal<string>("EnterState", state =>
		{
			if (state == "TitleState")
			{
				VelvaLia.UIManager.singleton.CloseDialog("GameHud");
				ShowTitle();
			}
		});
		// The game-over graph: at the player's death the missions screen shows over the HUD, from the game.
		EchoSignalManager.Instance.SubscribeToSignal<string>("EnterState", state =>
		{
			if (state == "PlayerDeathState")
				VelvaLia.UIManager.singleton.ShowDialog("MissionsDialog", true);
		});
		VelvaLia.TaldevanSignalManager.Instance.SubscribeToSignal<string, object>("UIButtonPressed", OnBackToTitle);
	}

	static partial void PlayLevel()
	{
		// What the title hands over to is passed first, as a player would: the daily gift's and a new weapon's button, and
		// the upgrade tutorial's way (the right menu, Weapons, the weapon it names, Upgrade or else the store's Back, Back).
		VelvaLia.UIManager ui = VelvaLia.UIManager.singleton;
		while (!ui.IsDialogShowing("TitleUI"))
		{
			VelvaLia.UIDialogBase card = new[] { "DailyGiftDialog", "FTUENewWeaponDialog", "FTUEWeaponUpgradeDialog" }.Select(name => ui.GetChildDialog(name, true)).First(d => d != null);
			Console.WriteLine("Pass " + card.name);
			if (card is FTUEWeaponUpgradeDialog)
			{
				int weapon = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications()[0];
				UnityEngine.UI.Button[] menu = ((PopupMenuRightController)ui.GetChildDialog("PopupMenuRight", true)).Buttons;
				menu[0].onClick.Invoke();
				menu[2].onClick.Invoke();
				EngineHost.Frames(2);
				Transform weapons = ui.GetChildDialog("WeaponsDialog", true).transform;
				weapons.GetComponent<WeaponsDialogController>().WeaponSelectScrollRect.content.GetChild(weapon).GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
				weapons.Find("Upgrade").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				EngineHost.Frames(2);
				ui.GetChildDialog("CoinPurchaseDialog", true)?.transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				EngineHost.Frames(2);
				ui.GetChildDialog("WeaponsDialog", true).transform.Find("Back").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			}
			else
				card.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
			EngineHost.Frames(2);
		}
		// The title's Play button, pressed.
		Console.WriteLine("Play");
		ui.GetChildDialog("TitleUI", true).transform.Find("Play").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		for (int f = 1; f <= 30 * 60; f++)
		{
			Input.SetKey(KeyCode.X, f % 360 < 240);
			Input.SetKey(KeyCode.LeftArrow, f % 600 < 2);
			Input.SetKey(KeyCode.RightArrow, f % 600 >= 450 && f % 600 < 452);
			Input.SetKey(f % 840 < 420 ? KeyCode.Space : KeyCode.C, f % 420 == 200);
			Input.SetKey(KeyCode.Z, f % 180 < 2);
			EngineHost.Frame();
			if (f % 300 == 0)
				PrintRun(f / 60);
		}

		foreach (KeyCode key in new[] { KeyCode.X, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Space, KeyCode.C })
			Input.SetKey(key, false);
		// The run ends with the player's car destroyed; the game-over graph takes it on to the missions screen and the results.
		HealthComp car = EchoServiceLocator.singleton.PlayerCar.GetComponent<HealthComp>();
		car.TakeDamage(car.Health * 2f, car.transform.position, null, "bullet01");
		Console.WriteLine("Player destroyed: " + EchoStateMachine.s_currentState);
		EngineHost.RunFor(10f);
		StatsManager stats = EchoServiceLocator.singleton.StatsManager;
		SessionStatsEarnedData last = stats.LastSessionStats;
		Console.WriteLine("Results (" + EchoStateMachine.s_currentState + "): score " + (last.distanceTraveled + last.destructionScore + last.bonusScore)
			+ " (distance " + last.distanceTraveled + ", destruction " + last.destructionScore + ", bonus " + last.bonusScore + "), high score was " + last.prevHighScore
			+ ", coins " + last.baseCoins + " + " + last.coinsEarned + ", experience " + (last.expPtsFromDestructionEarned + last.expPtsFromMissionsEarned)
			+ ", level " + last.baseExpLevel + " -> " + stats.GetIntItem(StatsManager.kExpLevel) + " (" + (stats.GetIntItem(StatsManager.kExpLevel) - last.baseExpLevel) + " level-ups)");
		ResultsDialog2Controller results = (ResultsDialog2Controller)VelvaLia.UIManager.singleton.GetChildDialog("ResultsDialog2", true);
		Console.WriteLine("Results screen: total " + results.m_scoreTotalText.text + ", level " + results.m_levelText.text + ", coins " + results.m_coinsText.text);
		results.transform.Find("Done").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		EngineHost.Frames(10);
		Console.WriteLine("Done: " + EchoStateMachine.s_currentState);
	}

	static void PrintRun(int seconds)
	{
		Vector3 player = EchoServiceLocator.singleton.PlayerCar.transform.position;
		StatsManager.SessionStats run = EchoServiceLocator.singleton.StatsManager.CurrentSessionStats;
		Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"t={0,2}s player x={1:F1} y={2:F2} z={3:F0} score={4} distance={5:F0} tiles={6} traffic={7} ai={8} state={9}",
			seconds, player.x, player.y, player.z, run.Score, run.Distance, UnityEngine.Object.FindObjectsOfType<RoadTileScript>().Length,
			GameObject.FindGameObjectsWithTag("Fodder").Length, GameObject.FindGameObjectsWithTag("AiCar").Length, EchoStateMachine.s_currentState));
	}
}
