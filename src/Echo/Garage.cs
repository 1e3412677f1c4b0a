/*
 * Runs the garage dialog. It builds a snapping horizontal strip of car cells from the available
 * car manifests and shows a larger spinning copy of the centred car. It lets the player buy locked
 * cars, choose skins, buy a colorizer and tint the car with HSV sliders. m_carManifests,
 * m_carPrototypes and m_cars share indexes, and m_selectedCarIdx picks the entry every panel
 * reads. OnShow rebuilds the strip and hooks the scroll events; a coroutine selects the saved car
 * a frame later and clears m_initializing. Skins, per-skin colours and coins are stored in
 * GameInfo categories.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Echo
{
	public class Garage : VelvaLia.UIDialogBase 
	{
		// Public
		public enum ActivePanelEnum
		{
			kSkins,
			kColorize,
			kUpgrade
		}
		
		/// <summary>
		/// Holds one garage prefab per manifest kept by CreatCarPrototypesPrefabsList; index i
		/// matches m_carManifests[i] and m_cars[i].
		/// </summary>
		List<GameObject>					m_carPrototypes		= new List<GameObject>();
		/// <summary>
		/// Holds the controllers of the lineup cars built in SetupScrollViewContent, in scroll-cell
		/// order.
		/// </summary>
		List<GarageCarController2>			m_cars				= new List<GarageCarController2>();
		List<CarManifest>					m_carManifests;
		public Material						m_xrayMaterial;
		

		//UI Vars
		public Text				m_coinText;
		public GameObject		CarSelectCellPrefab;
		public ScrollRect		CarSelectScrollRect;
		public Transform		m_selectedCarParent;
		public Text				m_selectedCarNameText;
		public float			m_selectedCarScale		= 18f;
		public float			m_lineupCarScale		= 8f;
		public float			m_leftScreenYRotation;
		public float			m_rightScreenYRotation;
		
		// Customize Panel
		public Text 			m_buyMessageText;
		public Button              m_buyButton;
		public Text             m_buyText;
		public Button			m_buyColorizerButton;
		public Text				m_buyColorizerText;
		/// <summary>
		/// Filled by index from the selected car's SkinController; UpdateCustomizePanel always
		/// clears the first four, so the list needs at least four entries.
		/// </summary>
		public List<SkinThumbController>  m_skinThumbs = new List<SkinThumbController>();
		
		public Color            m_colorizeColor;
		public Image            m_ColorSwatch;
		public Slider           m_ColorHue;
		public Slider           m_ColorSaturation;
		public Slider           m_ColorValue;

		// Private
		int						m_lastSelectedCarIdx;
		/// <summary>
		/// RefreshUI compares this to m_lastSelectedCarIdx, the car last shown as selected, to know
		/// which large copy to hide.
		/// </summary>
		int						m_selectedCarIdx;
		/// <summary>
		/// Only kSkins and kColorize let UpdateCustomizePanel refresh the thumbs and colour
		/// pickers; kUpgrade leaves them as they are.
		/// </summary>
		ActivePanelEnum			m_activePanel;
		/// <summary>
		/// True from Awake or OnShow until OneFrameDelay ends; while it is set,
		/// RecordCurrentSelectedCarColor writes nothing.
		/// </summary>
		bool					m_initializing;

		public ActivePanelEnum ActivePanel
		{
			get{ return m_activePanel; }
			set{ m_activePanel = value; }
		}

		protected override void Awake()
		{
			base.Awake();

			// Skin thumbs raise this signal; OnDestroy removes the subscription.
			EchoSignalManager.Instance.SubscribeToSignal<SkinManifest>( "kChangeCarSkinInGarage", OnSkinChange );
			
			m_activePanel = ActivePanelEnum.kSkins;

			SetColorizor( Color.white );
			m_activePanel = ActivePanelEnum.kSkins;
			m_initializing = true;
		}
		
		void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal<SkinManifest>( "kChangeCarSkinInGarage", OnSkinChange);
		}

		public override void OnShow( object parameter = null )
		{
			// Set before the strip is rebuilt, so colours restored by SetLastSkin are not saved
			// back.
			m_initializing = true;

			base.OnShow();			
			
			// N0 adds group separators, e.g. 12345 shows as "12,345" in an English culture.
			m_coinText.text = EchoServiceLocator.singleton.GameInfo.GetRequiredInfoItemInt("TotalCoins").ToString("N0");
			
			SetupScrollViewContent();
			
			HorizontalScrollSnap hscroll = CarSelectScrollRect.GetComponent<HorizontalScrollSnap>();
			// The dialog is reused, so the handlers of an earlier showing are removed before they
			// are added again.
			hscroll.OnScreenChange -= OnScrollCellChange;
			hscroll.OnMoving -= OnMoving;
			hscroll.OnStopped -= OnStopped;
			hscroll.OnStarted -= OnStarted;
			hscroll.OnScreenChange += OnScrollCellChange;
			hscroll.OnMoving += OnMoving;
			hscroll.OnStopped += OnStopped;
			hscroll.OnStarted += OnStarted;
			
			// Selection and car angles are set on the next frame; m_initializing stays true until
			// then.
			StartCoroutine(OneFrameDelay());

			EchoServiceLocator.singleton.GameInfo.SetInfoItem("HasNewCarNotification", false.ToString() );
		}

		IEnumerator OneFrameDelay()
		{
			yield return null;
			// Moves the strip to the saved car, then selects it and sets each car's angle, and
			// only afterwards lets colours be saved.
			CarSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(m_selectedCarIdx, false);
			RefreshUISetCar();
			OrientCars();
			m_initializing = false;
		}

		public void OnBackButtonPressed()
		{
			// PlayerCar changes only if the centred car is unlocked, so leaving while a locked car
			// is centred keeps the earlier choice.
			SetInGameSelectedCar();
			// Saved under the car's current skin, before the dialog closes.
			RecordCurrentSelectedCarColor( m_cars[m_selectedCarIdx].SkinColor );
			EchoSignalManager.Instance.EmitSignal( "PrepForGameRestart" );
			VelvaLia.UIManager.singleton.CloseDialog("GarageUI");
			//HACK
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Exit Garage");
		}
		
		protected override void OnUIButtonPressed( string buttonType, object parameter )
		{
			switch(buttonType)
			{
			// The cell index comes from SignalButton.IntParam, set in SetupScrollViewContent.
			case "kCarSelect_SelectCar":
				OnCarSelectCellClicked((int)parameter);
				break;
			}
		}
		
		void OnCarSelectCellClicked( int index )
		{
			// Only moves the strip; the selection changes in OnScrollCellChange once the snap
			// raises OnScreenChange.
			CarSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(index, true);
		}
		
		void OnScrollCellChange( int index )
		{
			// RefreshUI does nothing when the index equals m_lastSelectedCarIdx.
			m_selectedCarIdx = index;
			RefreshUI();
			EchoServiceLocator.singleton.SoundManager.PlayClip( "Garage Car cycle", 128, 1.0f );
		}

		/// <summary>
		/// While the strip scrolls, the panels fade out through the FSM; OnStopped fades them back
		/// in and stores the centred car as PlayerCar.
		/// </summary>
		void OnStarted()
		{
			PlayMakerFSM pmf = GetComponent<PlayMakerFSM>();
			pmf.SendEvent("FadeAllOff");
		}
		void OnMoving()
		{
			OrientCars();
		}
		void OnStopped()
		{
			PlayMakerFSM pmf = GetComponent<PlayMakerFSM>();
			pmf.SendEvent("FadeAllOn");
			SetInGameSelectedCar();
		}

		/// <summary>
		/// Turns each lineup car by its world x. x is clamped to -50..50 and mapped to t in 0..1,
		/// then the Y angle is lerped between the left and right rotations. For example, x -50
		/// gives t 0 (the left angle), x 0 gives 0.5 (halfway), and x 120 clamps to 50 and gives 1.
		/// </summary>
		void OrientCars()
		{
			for( int i=0; i<m_cars.Count; ++i )
			{
				Vector3 newPosition = m_cars[i].transform.position;
				newPosition.x = Mathf.Clamp( newPosition.x, -50f, 50f );
				newPosition.x += 50f; // 0 to 100 for lerp
				float t = (newPosition.x)/100f;
				Vector3 car_euler = m_cars[i].transform.eulerAngles;
				car_euler.y = Mathf.Lerp( m_leftScreenYRotation, m_rightScreenYRotation, t );
				m_cars[i].transform.eulerAngles = car_euler;
			}
		}
		
		/// <summary>
		/// Searches linearly by CodeName; a name with no match gives 0, the first car.
		/// </summary>
		int GetInGameSelectedCarIndex( string _name )
		{
			int carIndex = 0;
			for( int i=0; i<m_carManifests.Count; ++i )
			{
				if( m_carManifests[i].CodeName == _name )
				{
					carIndex = i;
					break;
				}
			}
			return carIndex;
		}

		// Other Functions
		public void SetInGameSelectedCar()
		{
			// A locked car is never stored as the player's car.
			if( EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[m_selectedCarIdx].CodeName) )
				EchoServiceLocator.singleton.GameInfo.SetInfoItem("PlayerCar", m_carManifests[m_selectedCarIdx].CodeName);
		}
		
		/// <summary>
		/// A prototype is added only when a prefab named CodeName + "_Garage" exists; a manifest
		/// without one is dropped from m_carManifests, so both lists keep the same indexes.
		/// </summary>
		void CreatCarPrototypesPrefabsList()
		{
			List<GameObject> allCars = EchoServiceLocator.singleton.PrefabMap.GetAllPrefabsOfCatagory("Garage Cars");
			m_carManifests.RemoveAll( cm => !allCars.Exists( carprefab => carprefab.name == cm.CodeName+"_Garage" ) );
			foreach( CarManifest cm in m_carManifests )
			{
				foreach( GameObject carprefab in allCars )
				{
					if( carprefab.name == cm.CodeName+"_Garage" )
					{
						m_carPrototypes.Add(carprefab);
						break;
					}
				}
			}
		}
		
		// Refresh UI
		void RefreshUI()
		{
			if( m_lastSelectedCarIdx != m_selectedCarIdx )
			{
				// Hides the large copy of the car selected before.
				m_cars[m_lastSelectedCarIdx].DeselectMe();
				RefreshUISetCar();
			}
		}
		
		void RefreshUISetCar()
		{
			// Shows this car's large spinning copy and makes it the reference for the next
			// RefreshUI.
			m_cars[m_selectedCarIdx].SelectMe();
			m_lastSelectedCarIdx = m_selectedCarIdx;
			m_selectedCarNameText.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(m_carManifests[m_selectedCarIdx].DisplayName);

			PlayMakerFSM pmf = GetComponent<PlayMakerFSM>();

			// Unlocked cars get the skin and colour options; locked ones get the price panel.
			if( EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[m_selectedCarIdx].CodeName) )
			{
				pmf.SendEvent("TurnOnOptions");
				UpdateCustomizePanel();
			}
			else
			{
				pmf.SendEvent("TurnOnPriceToPay");
				UpdatePurchasePanel();
			}
		}
		
		// Scroll View Content Controls
		public void SetupScrollViewContent()
		{
			// Destroys the old cells and empties m_cars and m_carPrototypes, so indexes start
			// again from 0.
			ClearScrollViewContent();
			
			// The manifest list is replaced, then trimmed to cars with garage prefabs, before any
			// index is read.
			m_carManifests = EchoServiceLocator.singleton.InventoryManager.GetListOfAvailableCarManifests();
			CreatCarPrototypesPrefabsList();
			
			string currentCar;
			EchoServiceLocator.singleton.GameInfo.GetInfoItem("PlayerCar",out currentCar);
			// Looked up after trimming, so the index matches the cells built below.
			m_selectedCarIdx = GetInGameSelectedCarIndex( currentCar );

			float xPos = 0;
			for( int i=0; i<m_carPrototypes.Count; ++i )
			{
				GameObject o = GameObject.Instantiate( CarSelectCellPrefab );
				RectTransform childRect = o.GetComponent<RectTransform>();
				
				childRect.SetParent(CarSelectScrollRect.content, false);
				// Cells are laid left to right. With three cells 300 wide they sit at x 0, 300 and
				// 600, and the content becomes 900 wide.
				childRect.anchoredPosition = new Vector2(xPos, childRect.anchoredPosition.y);
				xPos += childRect.rect.width;
				
				GameObject car = GameObject.Instantiate(m_carPrototypes[i]);
				car.transform.SetParent(childRect);
				// The car sits at the cell's horizontal centre, at local z -100.
				car.transform.localPosition = new Vector3( childRect.rect.width*0.5f, 0,-100);
				GarageCarController2 gcc = car.GetComponent<GarageCarController2>();
				// Also creates the hidden large copy under m_selectedCarParent, so it must run
				// before any skin or colour change, which are forwarded to that copy.
				gcc.Init(m_selectedCarParent,m_lineupCarScale, m_selectedCarScale);

				if( EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlocked(m_carManifests[i].CodeName) )
					gcc.MakeCarColorful();
				else
					gcc.MakeCarGray();

				m_cars.Add( gcc );
				// gcc must already be in m_cars, because SetLastSkin reads m_cars[i].
				SetLastSkin( i );

				VelvaLia.SignalButton signal = o.GetComponentInChildren<VelvaLia.SignalButton>();
				// OnUIButtonPressed receives this value as the car index.
				signal.IntParam = i; // Index

			}

			CarSelectScrollRect.content.sizeDelta = new Vector2(xPos, CarSelectScrollRect.content.sizeDelta.y);

			// Clamped after the loop, so the index stays within the cars actually built.
			if( m_selectedCarIdx < 0 || m_selectedCarIdx >= m_carPrototypes.Count )
				m_selectedCarIdx = 0;
			m_lastSelectedCarIdx = m_selectedCarIdx;
		}

		/// <summary>
		/// Restores the skin saved under CodeName + "_lastskin" in LastCarSkins, or "Default" when
		/// none is stored, then restores that skin's colour. A car without a SkinController is
		/// painted white instead.
		/// </summary>
		void SetLastSkin( int _carIndex )
		{
			GarageCarController2 car = m_cars[_carIndex];
			SkinController sc = car.GetComponent<SkinController>();
			if( sc != null )
			{
				string lastskinkey = GetLastSkinKey(_carIndex);
				string lastskin = string.Empty;
				lastskin  = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "LastCarSkins", lastskinkey );

				if( lastskin==null || lastskin==string.Empty)
					lastskin = "Default";

				// A skin name the controller doesn't know leaves the car's skin as it was.
				SkinManifest skin = sc.GetSkin( lastskin );
				if( skin != null )
				{
					car.ChangeSkin( skin );

					//Color
					OnColorizerChange( _carIndex, skin );
				}

			}
			else
			{
				if( Debug.isDebugBuild )
					Debug.LogWarning(m_carManifests[_carIndex] + " is missing a SkinController. This needs to be fixed!");
				car.ChangeColor( Color.white );
				SetColorizor(Color.white);
			}
		}

		
		/// <summary>
		/// A skin with no entry in CarSkinsUnlocked is bought first. With 500 coins and a cost of
		/// 120, the balance becomes 380 and the skin is marked unlocked. With too few coins the
		/// coin store opens and nothing else changes.
		/// </summary>
		public void OnSkinChange(SkinManifest _skinentry)
		{		
			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
			if( gameInfo.GetInventoryValueForKey("CarSkinsUnlocked", _skinentry.CodeName )==string.Empty )
			{
				int totalcoins = gameInfo.GetRequiredInfoItemInt("TotalCoins");
				if (totalcoins < _skinentry.Cost)
				{
					OnCoinsButtonPressed();
					return;
				}
				
				// Deduct
				totalcoins -= _skinentry.Cost;
				m_coinText.text = totalcoins.ToString("N0");
				gameInfo.SetInfoItem("TotalCoins", totalcoins.ToString());
				gameInfo.AddInventoryItemToCategory("CarSkinsUnlocked", _skinentry.CodeName, "1");
			}

			// Must come before ChangeSkin: the colour is keyed by the car's current Skin, so this
			// saves the outgoing skin's colour.
			RecordCurrentSelectedCarColor( m_cars[m_selectedCarIdx].SkinColor );
			// Loads the new skin's saved or default colour before the skin is swapped in.
			OnColorizerChange( m_selectedCarIdx, _skinentry );

			m_cars[m_selectedCarIdx].ChangeSkin( _skinentry );
			
			//SAVE THE FACT THAT THIS IS THE LAST SKIN USED!
			string lastskinkey = GetLastSkinKey(m_selectedCarIdx);
			// SetLastSkin reads this back the next time the garage is shown.
			EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("LastCarSkins", lastskinkey, _skinentry.CodeName );
		}

		/// <summary>
		/// Uses the colour saved for this car and skin, or the skin's DefaultColor when none is
		/// stored. The selected car also moves the sliders and swatch; other cars are only tinted.
		/// </summary>
		void OnColorizerChange( int _carIndex, SkinManifest _skinentry )
		{
			GarageCarController2 car = m_cars[_carIndex];
			string skineColor = GetLastSkinColorKey( _carIndex, _skinentry );
			Color color;
			if( !GetColorFromSkinColorKey( skineColor, out color ) )
			{
				color = _skinentry.DefaultColor;
			}
			
			if( m_selectedCarIdx == _carIndex )
			{
				SetColorizor( color );
				PushColorChange( color );
			}
			else
			{
				car.ChangeColor(color);
			}
		}

		void ClearScrollViewContent()
		{
			List<Transform> children = new List<Transform>();
			for (int i=0; i<CarSelectScrollRect.content.childCount; i++)
			{
				children.Add(CarSelectScrollRect.content.GetChild(i));
			}
			
			for (int i=0; i<children.Count; i++)
			{
				Destroy(children[i].gameObject);
			}
			
			m_carPrototypes.Clear();
			m_cars.Clear();
		}
		
		//---------------------------
		// Customize Panel
		public void UpdateCustomizePanel()
		{
			if( m_activePanel==ActivePanelEnum.kSkins || m_activePanel == ActivePanelEnum.kColorize )
			{
				SkinController sc = m_cars[m_selectedCarIdx].GetComponent<SkinController>();
				
				if( sc==null )
				{
					// A car without a SkinController gets empty thumbs and a white picker.
					for( int i=0; i<m_skinThumbs.Count; ++i )
					{
						m_skinThumbs[i].InitSkin(null);
						SetColorizor( Color.white );
					}
				}
				else
				{
					GarageCarController2 car = m_cars[m_selectedCarIdx];
					//Thumbs
					int sIndex=0;
					// Clears four thumbs before filling them, so skins from the previous car don't
					// remain when this car has fewer.
					for( sIndex=0; sIndex<4; ++sIndex )
					{
						m_skinThumbs[sIndex].InitSkin(null);
					}

					// Thumb i shows skin i, so SkinCount must not exceed the thumb count; a null
					// skin leaves its thumb empty.
					for( sIndex=0; sIndex<sc.SkinCount; ++sIndex )
					{
						SkinManifest skin = sc.GetSkin(sIndex);
						if( skin != null )
						{
							m_skinThumbs[sIndex].InitSkin( skin );
						}
					}

					//Color Pickers
					Color c = car.SkinColor;
					// Alpha is forced to 1 before the colour goes to the pickers.
					c.a = 1f;
					SetColorizor( c );
				}
				
				// Runs in both branches; it shows or hides the pickers depending on colorizer
				// ownership.
				UpdateColorizerPanel();
			}
		}

		// Buy Panel button
		public void OnBuyButtonPressed()
		{
			if( Debug.isDebugBuild )
				Debug.Log("OnBuyButtonPressed");
			
			string code = m_carManifests[m_selectedCarIdx].CodeName;
			// Subscribed for each purchase; OnVehicleUnlockPurchased removes the subscription when
			// the result arrives.
			EchoSignalManager.Instance.SubscribeToSignal<bool,string>( "PurchaseVehicleUnlock", OnVehicleUnlockPurchased );
			EchoServiceLocator.singleton.EconomyManager.PurchaseVehicleUnlock(code);
		}
		
		public void OnVehicleUnlockPurchased(bool success, string vehicleID)
		{
			if( Debug.isDebugBuild )
				Debug.Log(string.Format("Garage OnVehicleUnlockPurchased({0}, {1})", success, vehicleID));
			EchoSignalManager.Instance.UnsubscribeToSignal<bool,string>( "PurchaseVehicleUnlock", OnVehicleUnlockPurchased );

			// On success, the grey lineup car and its large copy turn colourful; in either case
			// the panels are rebuilt for the current car.
			if( success )
				m_cars[m_selectedCarIdx].MakeCarColorful();

			RefreshUISetCar();			
		}
		
		/// <summary>
		/// Hides the buy button when the economy reports the car can't be bought. Otherwise it
		/// shows a message chosen by IsLootable and "BUY" followed by the price string.
		/// </summary>
		public void UpdatePurchasePanel()
		{
			string code = m_carManifests[m_selectedCarIdx].CodeName;
			bool isAvailable = EchoServiceLocator.singleton.EconomyManager.IsVehicleUnlockAvailableToPurchase(code);
			
			m_buyButton.gameObject.SetActive( isAvailable );
			
			if (isAvailable)
			{
				//Update Message text
				EchoLocalizationManager lm = EchoServiceLocator.singleton.LocMgr;
				bool bIsLootable = m_carManifests[m_selectedCarIdx].IsLootable;
				string msg = bIsLootable ? lm.GetLocalizedString("loc_Only_Available_etc") : lm.GetLocalizedString("loc_Limited_Edition");
				m_buyMessageText.text = msg;
				
				//Update Price text
				string s_buy = lm.GetLocalizedString("loc_BUY");
				string s_price = EchoServiceLocator.singleton.EconomyManager.GetVehicleUnlockPrice( code );
				m_buyText.text = string.Format ("{0} {1}", s_buy, s_price);
			}
		}

		/// <summary>
		/// The colorizer costs a flat 150 coins per car. With 200 coins the balance becomes 50 and
		/// the car's CodeName is added to CarColorizerCategory; with 149 the coin store opens.
		/// </summary>
		public void OnBuyColorizerButtonPressed()
		{
			if( Debug.isDebugBuild )
				Debug.Log("OnBuyColorizerButtonPressed");

			GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

			int totalcoins = gameInfo.GetRequiredInfoItemInt("TotalCoins");
			if (totalcoins >= 150) 
			{
				// Deduct
				totalcoins -= 150;
				m_coinText.text = totalcoins.ToString("N0");
				gameInfo.SetInfoItem("TotalCoins", totalcoins.ToString());
				
				string code = m_carManifests[m_selectedCarIdx].CodeName;
				gameInfo.AddInventoryItemToCategory("CarColorizerCategory", code, code );
				
				UpdateColorizerPanel();
			} 
			else 
			{
				OnCoinsButtonPressed();
			}
			
		}

		/// <summary>
		/// If the selected car owns a colorizer, the sliders and swatch are shown and the buy
		/// button and text are hidden; otherwise the reverse.
		/// </summary>
		public void UpdateColorizerPanel()
		{
			bool result = EchoServiceLocator.singleton.GameInfo.IsKeyInInventory( "CarColorizerCategory", m_carManifests[m_selectedCarIdx].CodeName );
			m_buyColorizerButton.gameObject.SetActive( !result );
			m_buyColorizerText.gameObject.SetActive( !result );
			m_ColorHue.gameObject.SetActive( result );
			m_ColorSaturation.gameObject.SetActive( result );
			m_ColorValue.gameObject.SetActive( result );
			m_ColorSwatch.gameObject.SetActive( result );
		}

		/// <summary>
		/// Puts a colour into the pickers as hue, saturation and value, each 0..1; pure red gives
		/// 0, 1, 1. It doesn't tint the car.
		/// </summary>
		public void SetColorizor( Color _color )
		{
			float h=0,s=0,v=0;
			Color.RGBToHSV(_color, out h, out s, out v);
			
			m_ColorHue.value = h;
			m_ColorSaturation.value = s;
			m_ColorValue.value = v;
			m_ColorSwatch.color = _color;
			
			m_colorizeColor = _color;
		}

		Color HSVSlidersToColor()
		{
			// The result always has alpha 1.
			return Color.HSVToRGB(m_ColorHue.value, m_ColorSaturation.value, m_ColorValue.value);
		}
		
		/// <summary>
		/// Each slider handler rebuilds the colour from all three sliders.
		/// </summary>
		public void OnHueChange()
		{
			Color c = HSVSlidersToColor();
			PushColorChange(c);
		}
		
		public void OnSaturationChange()
		{
			Color c = HSVSlidersToColor();
			PushColorChange(c);
		}
		
		public void OnValueChange()
		{
			Color c = HSVSlidersToColor();
			PushColorChange(c);
		}

		/// <summary>
		/// Tints the selected car and its large copy; nothing is saved here, because
		/// RecordCurrentSelectedCarColor does that later.
		/// </summary>
		public void PushColorChange( Color _newCarColor )
		{
			m_ColorSwatch.color = _newCarColor;
			m_cars[m_selectedCarIdx].ChangeColor( _newCarColor );
		}

		public string GetLastSkinKey( int _carIndex )
		{
			return m_carManifests[_carIndex].CodeName+"_lastskin";
		}

		public string GetLastSkinColorKey( int _carIndex, SkinManifest _skin )
		{
			// The key in CarColors is CodeName + "_skm_" + the skin CodeName; each channel then
			// adds R, G or B.
			return m_carManifests[_carIndex].CodeName+"_skm_"+_skin.CodeName;
		}

		/// <summary>
		/// Reads the R, G and B entries. A null for any channel returns false at once, and an empty
		/// string leaves that channel at 1 from white. Returns true when at least one channel was
		/// parsed; e.g. R "0.5" with G and B empty gives (0.5, 1, 1) and true.
		/// </summary>
		public bool GetColorFromSkinColorKey( string _key, out Color _color )
		{
			_color = Color.white;
			bool validColor=false;
			string val = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key+"R" );
			if( val == null )
				return false;

			if( val != string.Empty )
			{
				_color.r = float.Parse( val );
				validColor = true;
			}
			
			val = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key+"G" );
			if( val == null )
				return false;

			if( val != string.Empty )
			{
				_color.g = float.Parse( val );
				validColor = true;
			}
			
			val = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey( "CarColors", _key+"B" );
			if( val == null )
				return false;
			
			if( val != string.Empty )
			{
				_color.b = float.Parse( val );
				validColor = true;
			}
			
			return validColor;
		}
		public void RecordCurrentSelectedCarColor( Color _color )
		{
			// Ignored during setup, so colours restored from the profile are not saved back again,
			// and for a car whose saved skin was not found, as the colour is keyed by its skin.
			if( !m_initializing && m_cars[m_selectedCarIdx].Skin != null )
			{
				string cID = GetLastSkinColorKey( m_selectedCarIdx, m_cars[m_selectedCarIdx].Skin );
				// Each channel is written as text with ToString and read back with float.Parse;
				// alpha isn't stored.
				EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "CarColors", cID+"R", _color.r.ToString() );
				EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "CarColors", cID+"G", _color.g.ToString() );
				EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory( "CarColors", cID+"B", _color.b.ToString() );
			}
		}

		/// <summary>
		/// Replaces this dialog with the coin purchase dialog.
		/// </summary>
		public void OnCoinsButtonPressed()
		{
			EchoSignalManager.Instance.EmitSignal<string>("SetStateTrigger", "Coin Store");
			VelvaLia.UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "GarageUI");
		}
	}
}
