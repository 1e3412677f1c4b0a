// The screens area of the start: the dialog prefabs UIManager shows by name (garage, weapons, missions, pause, results,
// pop-up menus, profile, tutorial dialogs and pointer, in-game HUD, title, daily gift, settings, loot crate, coin store,
// resume countdown), built from the game's own classes with the plain UI
// stand-ins, the garage cars ("Garage Cars"/"<CodeName>_Garage") with their skins, and the clips these screens play.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Echo;
using VelvaLia;

static partial class BootScene
{
	/// <summary>
	/// Adds the screen clips to the same SoundManager prefab the car clips went to, then builds the
	/// garage cars and each group of dialogs. AddPauseAndHud puts the car HUD under the game HUD.
	/// </summary>
	static partial void AddScreenPrefabs()
	{
		SoundManager sounds = (SoundManager)typeof(EchoServiceLocator).GetField("m_soundManagerPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Hub);
		List<SoundManager.NamedClip> clips = new List<SoundManager.NamedClip>(sounds.m_clips);
		foreach (string name in new[] { "Garage Car cycle", "UI Music", "Results countdowns", "Results XP bar", "Looping Coin", "Level Up" })
			clips.Add(new SoundManager.NamedClip { m_name = name, m_clips = new[] { AudioClip.Create(name, 22050, 1, 44100, false) } });
		// SoundManager keys its group limits by mixer group, so every clip needs one (the "SFX" group here).
		AudioMixerGroup sfx = new AudioMixerGroup { name = "SFX" };
		foreach (SoundManager.NamedClip clip in clips)
			clip.m_mixerGroup = clip.m_mixerGroup ?? sfx;
		sounds.m_clips = clips.ToArray();
		sounds.MenuSnapshot = new AudioMixerSnapshot();

		foreach (string car in new[] { "Spectre", "Roadster", "Bolt" })
			AddToMap(LevelMap, "Garage Cars", car + "_Garage", GarageCar(car));

		AddGarage();
		AddWeaponsDialog();
		AddMissionsDialog();
		AddPauseAndHud();
		AddResults();
		AddMenus();
		AddTutorials();
		AddTitleDialogs();
		AddRunDialogs();
	}

	/// <summary>
	/// For "Bolt" the skins are "Default" (cost 0, white, shader "Garage/Default") and "Bolt_Gold"
	/// (cost 250, yellow, shader "Garage/Bolt_Gold"). The Default code name is the same for every
	/// car.
	/// </summary>
	public static GameObject GarageCar(string code)
	{
		GameObject car = Prefab(code + "_Garage");
		GameObject body = UiNode("Body", car.transform);
		body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Garage/Car"));
		// The body is the only object the garage controller colorizes.
		car.AddComponent<GarageCarController2>().m_colorizableStuff.Add(body);
		List<SkinManifest> skins = new List<SkinManifest>();
		foreach (var (skin, cost, color) in new[] { ("Default", 0, Color.white), (code + "_Gold", 250, Color.yellow) })
		{
			SkinManifest manifest = ScriptableObject.CreateInstance<SkinManifest>();
			Set(manifest, "m_codeName", skin);
			Set(manifest, "m_cost", cost);
			Set(manifest, "m_defaultColor", color);
			Set(manifest, "m_garageSkin", new Material(Shader.Find("Garage/" + skin)));
			skins.Add(manifest);
		}
		Set(car.AddComponent<SkinController>(), "m_skins", skins);
		return car;
	}

	public static void AddGarage()
	{
		Garage g = ScreenDialog<Garage>("GarageUI");
		g.gameObject.AddComponent<PlayMakerFSM>();
		Transform t = g.transform;
		g.m_coinText = Ui<Text>("Coins", t);
		g.m_selectedCarNameText = Ui<Text>("CarName", t);
		g.m_buyMessageText = Ui<Text>("BuyMessage", t);
		g.m_buyText = Ui<Text>("BuyPrice", t);
		g.m_buyButton = Ui<Button>("Buy", t);
		g.m_buyColorizerButton = Ui<Button>("BuyColorizer", t);
		g.m_buyColorizerText = Ui<Text>("BuyColorizerText", t);
		g.m_ColorSwatch = Ui<Image>("Swatch", t);
		g.m_ColorHue = Ui<Slider>("Hue", t);
		g.m_ColorSaturation = Ui<Slider>("Saturation", t);
		g.m_ColorValue = Ui<Slider>("Value", t);
		g.m_ColorValue.value = 1f; // as white has it
		for (int i = 0; i < 4; i++)
			g.m_skinThumbs.Add(Ui<SkinThumbController>("SkinThumb" + i, t));
		g.CarSelectScrollRect = SnapScroll(t);
		g.m_selectedCarParent = UiNode("SelectedCar", t).transform;
		g.CarSelectCellPrefab = Cell("CarCell", "kCarSelect_SelectCar");
		// the buttons and sliders wired in the inspector
		g.m_buyButton.onClick.AddPersistentListener(g.OnBuyButtonPressed);
		g.m_buyColorizerButton.onClick.AddPersistentListener(g.OnBuyColorizerButtonPressed);
		g.m_ColorHue.onValueChanged.AddPersistentListener(g.OnHueChange);
		g.m_ColorSaturation.onValueChanged.AddPersistentListener(g.OnSaturationChange);
		g.m_ColorValue.onValueChanged.AddPersistentListener(g.OnValueChange);
		Ui<Button>("Back", t).onClick.AddPersistentListener(g.OnBackButtonPressed);
		Ui<Button>("CoinStore", t).onClick.AddPersistentListener(g.OnCoinsButtonPressed);
	}

	public static void AddWeaponsDialog()
	{
		WeaponsDialogController d = ScreenDialog<WeaponsDialogController>("WeaponsDialog");
		Transform t = d.transform;
		d.WeaponNameLabel = Ui<Text>("Name", t);
		d.WeaponImage = Ui<Image>("WeaponImage", t);
		d.WeaponStageTitleLabel = Ui<Text>("Stage", t);
		d.WeaponStageTitleButton = UiButton("StageButton", t, "WeaponsDialog_StageButton");
		d.WeaponStageImages = Enumerable.Range(0, 3).Select(i => Ui<Image>("StagePip" + i, t)).ToArray();
		d.WeaponStageEarnedColor = Color.yellow;
		d.WeaponStageDescriptionLabel = Ui<Text>("Description", t);
		d.WeaponStageCostLabel = Ui<Text>("Cost", t);
		d.WeaponUpgradeButtonGameObject = UiButton("Upgrade", t, "WeaponsDialog_UpgradeButton").gameObject;
		d.WeaponUnlockAtLevelLabel = Ui<Text>("UnlockLevel", t);
		d.WeaponUnlockAtLevelButtonGameObject = UiNode("UnlockLevelButton", t);
		d.TotalCoinLabel = Ui<Text>("Coins", t);
		d.WeaponInfoBacking = UiNode("InfoBacking", t);
		d.WeaponMoreGameObject = UiNode("More", t);
		d.WeaponSelectScrollRect = SnapScroll(t);
		// "WeaponsDialog_BackButton" is one of the two signals OnBackToTitle handles.
		d.BackButton = UiButton("Back", t, "WeaponsDialog_BackButton").GetComponent<Button>();
		Ui<Button>("CoinStore", t).onClick.AddPersistentListener(d.OnCoinsButtonPressed);
		GameObject cell = Cell("WeaponCell", "WeaponsDialog_SelectWeaponButton");
		cell.AddComponent<Image>();
		cell.AddComponent<WeaponSelectCell>().BadgeImage = Ui<Image>("Badge", cell.transform);
		d.WeaponSelectCellPrefab = cell;
	}

	public static void AddMissionsDialog()
	{
		MissionsDialogController d = ScreenDialog<MissionsDialogController>("MissionsDialog");
		// These fields are set by name through Set, unlike the public fields of the garage and
		// weapons screens.
		Set(d, "CoinLabel", Ui<Text>("Coins", d.transform));
		Set(d, "MissionUnlockTimeLabel", Ui<Text>("UnlockTime", d.transform));
		Set(d, "CellHolder", UiNode("Cells", d.transform).transform);
		Set(d, "InputBlocker", UiNode("InputBlocker", d.transform));

		MissionsDialogCell cell = ScreenPrefab<MissionsDialogCell>("MissionCell");
		// Each cell's labels and button sit under a "Slide" child.
		Transform slide = UiNode("Slide", cell.transform).transform;
		Set(cell, "NameLabel", Ui<Text>("Name", slide));
		Set(cell, "ProgressLabel", Ui<Text>("Progress", slide));
		Set(cell, "Button", UiButton("Trash", slide, "MissionsDialogCell_Trash"));
		Set(d, "CellPrefab", cell);

		MissionsDialogW2ECell w2e = ScreenPrefab<MissionsDialogW2ECell>("W2ECell");
		Set(w2e, "Button", UiButton("Watch", UiNode("Slide", w2e.transform).transform, "MissionsDialogW2ECell_Watch"));
		Set(d, "W2ECellPrefab", w2e);
	}

	public static void AddPauseAndHud()
	{
		PauseDialogController pause = ScreenDialog<PauseDialogController>("PauseDialog");
		// Three missions, where index i pairs "Mission"+i with "Progress"+i.
		Set(pause, "MissionsLabels", Enumerable.Range(0, 3).Select(i => Ui<Text>("Mission" + i, pause.transform)).ToArray());
		Set(pause, "MissionsProgression", Enumerable.Range(0, 3).Select(i => Ui<Text>("Progress" + i, pause.transform)).ToArray());
		Set(pause, "MissionIncompleteProgressColor", Color.white);
		Set(pause, "MissionCompleteProgressColor", Color.green);
		Ui<Button>("Resume", pause.transform).onClick.AddPersistentListener(pause.PauseMenuResumeButtonPressed);
		Ui<Button>("Quit", pause.transform).onClick.AddPersistentListener(pause.PauseMenuQuitButtonPressed);
		Ui<Button>("Restart", pause.transform).onClick.AddPersistentListener(pause.PauseMenuRestartButtonPressed);

		InGameHudInputHandler hud = ScreenDialog<InGameHudInputHandler>("GameHud");
		Set(hud, "PauseButton", UiButton("Pause", hud.transform, "GameHud_PauseButton").GetComponent<Button>());
		HudFlyUpText flyUp = ScreenPrefab<HudFlyUpText>("FlyUpText");
		flyUp.m_text = flyUp.gameObject.AddComponent<Text>();
		Set(hud, "FlyUpTextPrefab", flyUp);
		AddCarHud(hud.transform);
	}

	public static void AddResults()
	{
		ResultsDialog2Controller d = ScreenDialog<ResultsDialog2Controller>("ResultsDialog2");
		// This FSM, on the dialog itself, carries the results graph below, while "Messages" is a
		// separate FSM on a child.
		PlayMakerFSM fsm = d.gameObject.AddComponent<PlayMakerFSM>();
		d.gameObject.AddComponent<Animator>();
		d.gameObject.AddComponent<DigitalRuby.ThunderAndLightning.LightningBoltScript>();
		d.gameObject.AddComponent<ResultsLightning>();
		Transform t = d.transform;
		d.m_messageFsm = Ui<PlayMakerFSM>("Messages", t);
		d.m_lootPrizeFx = Prefab("LootPrizeFx");
		d.m_bar = Ui<Slider>("Bar", t);
		// The bar's animated transform is the bar's own.
		d.m_barAnim = d.m_bar.transform;
		d.m_levelUpText = UiNode("LevelUp", t);
		d.m_okButton = UiNode("OK", t);
		d.m_barxpText = Ui<Text>("BarXP", t);
		d.m_levelText = Ui<Text>("Level", t);
		d.m_highScoreText = Ui<Text>("HighScore", t);
		d.m_scoreTotalText = Ui<Text>("ScoreTotal", t);
		d.m_coinsText = Ui<Text>("Coins", t);
		d.m_bonusCoinsText = Ui<Text>("BonusCoins", t);
		d.m_bonusCoinEffect = UiNode("BonusCoinEffect", t);
		d.m_BarStart = UiNode("BarStart", t).transform;
		d.m_BarEnd = UiNode("BarEnd", t).transform;
		d.m_electricBarSizzle = UiNode("Sizzle", t);
		d.m_electricBarBurst = UiNode("Burst", t);
		d.m_lookPrizeFxParent = UiNode("PrizeFx", t).transform;
		Ui<Button>("Play", t).onClick.AddPersistentListener(d.ResultsPlayButtonPressed);
		Ui<Button>("Done", t).onClick.AddPersistentListener(d.ResultsDoneButtonPressed);
		Ui<Button>("Loot", t).onClick.AddPersistentListener(d.ResultsLootButtonPressed);
		// The results graph: on BeginResults the total counts up and swells, then the experience bar fills (rolling over
		// into the next levels when "rollover" is set) and swells, and the coins count up to the OK button; Play sets the
		// state LeaveResults, Done sends the event LeaveResults and Loot sends HandleLootBox, each to its DoIt.
		fsm.OnEvent("BeginResults", 0f, d, "UpdateTotalScore");
		fsm.OnEvent("BeginResults", 0f, d, "MakeBig", d.m_scoreTotalText.gameObject, 1.0f);
		// Both 1.25 s actions follow the two started at 0 s on the same event.
		fsm.OnEvent("BeginResults", 1.25f, d, "SetExperience");
		fsm.OnEvent("BeginResults", 1.25f, d, "MakeBarBig", 1.5f, new HutongGames.PlayMaker.FsmBool { Name = "rollover" });
		fsm.OnState("LeaveResults", 0f, d, "ResultsPlayButtonPressedDoIt");
		fsm.OnEvent("LeaveResults", 0f, d, "ResultsDoneButtonPressedDoIt");
		fsm.OnEvent("HandleLootBox", 0f, d, "ResultsLootButtonPressedDoIt");
	}

	public static void AddMenus()
	{
		PopupMenuLeftController left = ScreenDialog<PopupMenuLeftController>("PopupMenuLeft");
		Set(left, "AchievementIcon", Ui<Image>("AchievementIcon", left.transform));
		Set(left, "AchievementIosIcon", Ui<Image>("AchievementIosIcon", left.transform));
		// The group order Profile, Leaderboard, Achievement, Settings matches the int params 0 to
		// 3 of the four buttons below.
		Set(left, "MenuButtons", new[] { "Profile", "Leaderboard", "Achievement", "Settings" }.Select(n => Ui<CanvasGroup>(n + "Group", left.transform)).ToList());
		UiButton("ProfileButton", left.transform, "PopupMenuLeft_ProfileButton", 0);
		UiButton("LeaderboardButton", left.transform, "PopupMenuLeft_LeaderboardButton", 1);
		UiButton("AchievementButton", left.transform, "PopupMenuLeft_AchievementButton", 2);
		UiButton("SettingsButton", left.transform, "PopupMenuLeft_SettingsButton", 3);

		PopupMenuRightController right = ScreenDialog<PopupMenuRightController>("PopupMenuRight");
		Set(right, "NotificationBadges", new[] { "Garage", "Weapons", "Loot" }.Select(n => Ui<Image>(n + "Badge", right.transform)).ToArray());
		Set(right, "MenuNotificationBadge", Ui<Image>("MenuBadge", right.transform));
		// MenuButton leads with the default param 0. Garage, Weapons and Loot take 0 to 2, in the
		// same order as NotificationBadges.
		right.Buttons = new[]
		{
			UiButton("MenuButton", right.transform, "Title_RightMenuButton"),
			UiButton("GarageButton", right.transform, "PopupMenuRight_GarageButton", 0),
			UiButton("WeaponsButton", right.transform, "PopupMenuRight_WeaponsButton", 1),
			UiButton("LootButton", right.transform, "PopupMenuRight_LootCreateButton", 2),
		}.Select(b => b.GetComponent<Button>()).ToArray();

		ProfileDialogController profile = ScreenDialog<ProfileDialogController>("ProfileDialog");
		foreach (string label in new[] { "AliasLabel", "LevelLabel", "LongestDistanceLabel", "HighScoreLabel" })
			Set(profile, label, Ui<Text>(label, profile.transform));
		Ui<Button>("Button", profile.transform).onClick.AddPersistentListener(profile.OnCreditsButtonPressed);
	}

	public static void AddTutorials()
	{
		ScreenDialog<FTUEGameFirePowerupDialog>("FTUEGameFirePowerupDialog");
		UiButton("Skip", ScreenDialog<FTUEGameFireSpecialDialog>("FTUEGameFireSpecialDialog").transform, "FTUE_GameFireSpecial_SkipButton");
		foreach (UIDialogBase card in new UIDialogBase[] { ScreenDialog<FTUENewWeaponDialog>("FTUENewWeaponDialog"), ScreenDialog<FTUEWeaponUpgradeDialog>("FTUEWeaponUpgradeDialog") })
		{
			Set(card, "WeaponNameText", Ui<Text>("WeaponName", card.transform));
			Set(card, "WeaponIconTargetTransform", UiNode("WeaponIcon", card.transform).transform);
		}
		// Finds the new-weapon card by name in UIPrefabs, so this must follow the ScreenDialog
		// call above that adds it. Its "FTUENewWeapon_ContinueButton" signal is handled by
		// OnBackToTitle.
		UiButton("Continue", UIPrefabs.Find(d => d.name == "FTUENewWeaponDialog").transform, "FTUENewWeapon_ContinueButton");
		FTUEForceFlowPointer pointer = ScreenDialog<FTUEForceFlowPointer>("FTUEForceFlowPointer");
		Set(pointer, "Pointer", UiNode("Arrow", pointer.transform).transform);

		// The weapons' 3D icons, as the weapons screen and the tutorial cards show them.
		foreach (WeaponManifest weapon in WeaponManifests)
		{
			// Named "<Id>_Icon3D", for example "lightningWeapon_Icon3D".
			WeaponUIItem icon = ScreenPrefab<WeaponUIItem>(weapon.Id + "_Icon3D");
			GameObject body = UiNode("Body", icon.transform);
			body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("UI/Weapon"));
			Set(icon, "m_renderers", new List<Renderer> { body.GetComponent<Renderer>() });
			Set(icon, "m_defaultEffects", UiNode("DefaultEffects", icon.transform));
			GameObject selected = UiNode("SelectedEffects", icon.transform);
			// The selected effects start hidden, while the default effects stay active.
			selected.SetActive(false);
			Set(icon, "m_selectedEffects", selected);
			Set(weapon, "m_icon3D", icon.gameObject);
		}
	}

	static void AddTitleDialogs()
	{
		TitleUI title = ScreenDialog<TitleUI>("TitleUI");
		Set(title, "GameModeId", "Endless");
		UiButton("LeftMenuButton", title.transform, "Title_LeftMenuButton", -1);
		// Sends the same signal as the right menu's MenuButton, with param 0, where the left
		// button sends -1.
		UiButton("RightMenuButton", title.transform, "Title_RightMenuButton");
		Ui<Button>("Play", title.transform).onClick.AddPersistentListener(title.PlayButtonPressed);

		DailyGiftDialog gift = ScreenDialog<DailyGiftDialog>("DailyGiftDialog");
		Set(gift, "AmountLabel", Ui<Text>("Amount", gift.transform));
		Ui<Button>("Claim", gift.transform).onClick.AddPersistentListener(gift.DailyGiftClaimButtonPressed);

		SettingsDialog settings = ScreenDialog<SettingsDialog>("SettingsDialog");
		Slider music = Ui<Slider>("Music", settings.transform);
		Slider sfx = Ui<Slider>("SFX", settings.transform);
		Set(settings, "MusicSlider", music);
		Set(settings, "SFXSlider", sfx);
		music.onValueChanged.AddPersistentListener(settings.OnMusicSliderChange);
		sfx.onValueChanged.AddPersistentListener(settings.OnSFXSliderChange);

		LootCrateDialog loot = ScreenDialog<LootCrateDialog>("LootCrateDialog");
		Set(loot, "RewardLabel", Ui<Text>("Reward", loot.transform));
		Set(loot, "CoinsLabel", Ui<Text>("Coins", loot.transform));
		Set(loot, "DuplicateBadge", UiNode("Duplicate", loot.transform));
		Ui<Button>("Done", loot.transform).onClick.AddPersistentListener(loot.LootCrateDoneButtonPressed);

		// The store: a button per coin pack (its index in the packs on sale), then the other products.
		Transform store = ScreenDialog<CoinPurchaseDialog>("CoinPurchaseDialog").transform;
		// Params 0 to 3 follow the loop index.
		for (int i = 0; i < 4; i++)
			UiButton("Coins" + i, store, "CoinPurchase_CoinsButton", i);
		UiButton("CoinDoubler", store, "CoinPurchase_CoinDoublerButton");
		UiButton("LootBoxes", store, "CoinPurchase_LootBoxButton");
		UiButton("EnergyRefill", store, "CoinPurchase_EnergyRefillButton");
		UiButton("Back", store, "CoinPurchase_BackButton");
	}

	static void AddRunDialogs()
	{
		ResumeCountdownDialog countdown = ScreenDialog<ResumeCountdownDialog>("ResumeCountdownDialog");
		Set(countdown, "CountdownLabel", Ui<Text>("Countdown", countdown.transform));
		UiButton("Skip", ScreenDialog<FTUEGameDragDialog>("FTUEGameDragDialog").transform, "FTUE_GameDrag_SkipButton");
	}

	/// <summary>The title with its two menus, as the title state shows them (TitleUI last, as it may hand over to a card).</summary>
	static void ShowTitle()
	{
		foreach (string dialog in new[] { "PopupMenuLeft", "PopupMenuRight", "TitleUI" })
			UIManager.singleton.ShowDialog(dialog);
	}

	/// <summary>The scene's way back: the weapons screen's Back and the new-weapon card's button close it and show the title.</summary>
	static void OnBackToTitle(string button, object parameter)
	{
		// Any other signal maps to null and does nothing. The title shows again only when
		// CloseDialog reports the dialog closed.
		string dialog = button == "WeaponsDialog_BackButton" ? "WeaponsDialog" : button == "FTUENewWeapon_ContinueButton" ? "FTUENewWeaponDialog" : null;
		if (dialog != null && UIManager.singleton.CloseDialog(dialog))
			ShowTitle();
	}

	// ---- UI building: RectTransform objects, parented before their components are added so prefabs never wake

	static GameObject UiNode(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		// With worldPositionStays false, the node takes its local values under the parent.
		go.transform.SetParent(parent, false);
		return go;
	}

	static T Ui<T>(string name, Transform parent) where T : Component
	{
		// The node is already parented when T is added.
		return UiNode(name, parent).AddComponent<T>();
	}

	static T ScreenPrefab<T>(string name) where T : Component
	{
		// Screen prefabs are built under Holder.
		return Ui<T>(name, Holder.transform);
	}

	static T ScreenDialog<T>(string name) where T : UIDialogBase
	{
		T dialog = ScreenPrefab<T>(name);
		// Only dialogs go into UIPrefabs. Cells, fly-up text and icons made with ScreenPrefab do
		// not.
		UIPrefabs.Add(dialog);
		return dialog;
	}

	static SignalButton UiButton(string name, Transform parent, string signal, int param = 0)
	{
		SignalButton button = Ui<SignalButton>(name, parent);
		button.OnClickSignal = signal;
		// Every button sends an int parameter, which is 0 unless given.
		button.ParameterType = SignalButton.SignalButtonParamType.Int;
		button.IntParam = param;
		return button;
	}

	/// <summary>A 200-wide scroll cell whose button sends this signal with the cell's index.</summary>
	static GameObject Cell(string name, string signal)
	{
		// Cells are built under Holder, outside any scroll rect.
		GameObject cell = UiNode(name, Holder.transform);
		((RectTransform)cell.transform).sizeDelta = new Vector2(200, 200);
		UiButton("Button", cell.transform, signal);
		return cell;
	}

	static ScrollRect SnapScroll(Transform parent)
	{
		ScrollRect scroll = Ui<ScrollRect>("Scroll", parent);
		// The snap component sits beside the ScrollRect, and its content starts at zero size.
		scroll.gameObject.AddComponent<HorizontalScrollSnap>();
		scroll.content = (RectTransform)UiNode("Content", scroll.transform).transform;
		scroll.content.sizeDelta = Vector2.zero;
		return scroll;
	}
}
