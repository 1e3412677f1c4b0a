/*
 * Runs the weapon garage dialog: a horizontal snap scroller of weapon cells, plus a panel showing
 * the selected weapon's name, stage, upgrade cost and the coin total. OnShow rebuilds every cell
 * and the large 3D previews, and RefreshUI then fills in the panel. The selection changes through
 * the scroller's screen-change event; tapping a cell only scrolls to it. An upgrade spends coins
 * kept in GameInfo, or sends the player to the coin purchase dialog. The first time a weapon with
 * an upgrade notification is shown, a forced tutorial locks navigation and points at the upgrade
 * button until it is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using VelvaLia;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Echo
{
    public class WeaponsDialogController : UIDialogBase
    {
        public Text WeaponNameLabel;
        public Image WeaponImage;
        /// <summary>
        /// Multiplies the prefab's scale for the large preview under WeaponImage; the cell icons
        /// keep the prefab's scale.
        /// </summary>
        public float Weapon3DImageScale = 2.0f;
        public Text WeaponStageTitleLabel;
        public SignalButton WeaponStageTitleButton;
        public Image[] WeaponStageImages;
        /// <summary>
        /// Tint for the stage images below the current level; the rest stay white.
        /// </summary>
        public Color WeaponStageEarnedColor;
        public Text WeaponStageDescriptionLabel;
        public Text WeaponStageCostLabel;
        public GameObject WeaponUpgradeButtonGameObject;
        public Text WeaponUnlockAtLevelLabel;
        public GameObject WeaponUnlockAtLevelButtonGameObject;
        public Text TotalCoinLabel;
        public GameObject WeaponInfoBacking;
        public GameObject WeaponMoreGameObject;
        public Sprite MoreSprite;
        public GameObject WeaponSelectCellPrefab;
        public ScrollRect WeaponSelectScrollRect;
        public Button BackButton;

        /// <summary>
        /// Index of the weapon shown; -1 until set, and an index equal to the weapon count means
        /// the trailing "more" cell.
        /// </summary>
        int selectedWeaponIndex = -1;
        /// <summary>
        /// Large 3D previews keyed by weapon index, holding only weapons that have an Icon3D;
        /// SetupScrollViewContent builds them and ClearScrollViewContent destroys them.
        /// </summary>
        Dictionary<int, GameObject> weaponImage3DObjects = new Dictionary<int, GameObject>();
        /// <summary>
        /// True while the forced upgrade tutorial has navigation locked.
        /// </summary>
        bool inForceFlow = false;
		
		public override void OnShow(object parameter = null)
		{
            // The parameter is not passed on to the base class. It is read below as the starting
            // weapon index and must be a boxed int, or the cast throws.
            base.OnShow(null);
            // The canvas camera stays orthographic while the dialog is open; OnClose switches it
            // back to perspective.
            GetComponentInParent<Canvas>().worldCamera.orthographic = true;
            
            if (parameter != null)
            {
                selectedWeaponIndex = (int)parameter;
            }

            // Must run before RefreshUI, because it clamps the index and creates the cells and
            // previews that RefreshUI looks up by index.
            SetupScrollViewContent();
            
            RefreshUI();

            // The dialog is reused, so the handler of an earlier showing is removed first.
            WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().OnScreenChange -= OnScrollCellChange;
            WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().OnScreenChange += OnScrollCellChange;
            // Calls the static Java method ShowMsg with "weapon" through the Android bridge.
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.zalnerio.pro.MainActivity");
            cls_UnityPlayer.CallStatic("ShowMsg", "weapon");
		}

        public override void OnClose()
        {
            base.OnClose();
            GetComponentInParent<Canvas>().worldCamera.orthographic = false;
		}

        protected override void OnUIButtonPressed(string buttonType, object parameter)
        {
            switch (buttonType)
            {
                // Ends any forced tutorial first. That stores the seen flag, so the RefreshUI
                // inside the upgrade does not open the pointer again.
                case "WeaponsDialog_UpgradeButton":
                    HideUpgradeForceFlow();
                    OnWeaponUpgradeClicked();
                    break;
                case "WeaponsDialog_SelectWeaponButton":
                    // The parameter is the IntParam that SetupScrollViewContent gave the cell,
                    // which is its weapon index.
                    OnWeaponSelectCellClicked((int)parameter);
                    break;

            }
        }

        /// <summary>
        /// Raises the weapon one stage when a next stage exists and the coins cover its cost.
        /// Example: a weapon with stages 0..3 at stage 2 can go to stage 3 if the coins reach that
        /// stage's cost. At stage 3, or with too few coins, the coin purchase dialog replaces this
        /// one.
        /// </summary>
        void OnWeaponUpgradeClicked()
        {
            WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(selectedWeaponIndex);
            GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;

            int weaponLevel = gameInfo.GetWeaponLevel(weaponManifest.Id);
            int totalCoins = gameInfo.GetRequiredInfoItemInt("TotalCoins");

            if (weaponLevel >= 0 && weaponLevel < weaponManifest.GetNumberUpgradeLevels() - 1 && totalCoins >= weaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeCost)
            {
                gameInfo.SetWeaponLevel(weaponManifest.Id, weaponLevel + 1);
                // The coin total is stored as a string info item, so the new balance is written
                // with ToString.
                gameInfo.SetInfoItem("TotalCoins", (totalCoins - weaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeCost).ToString());
                // Tells listeners which weapon id was upgraded.
                EchoSignalManager.Instance.EmitSignal<string>("WeapLevelUpgrade", weaponManifest.Id);

                RefreshUI();
            }
            else
            {
                UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "WeaponsDialog");
            }
        }

        void OnWeaponSelectCellClicked(int index)
        {
            // Only scrolls to the cell; the selection itself changes in OnScrollCellChange.
            WeaponSelectScrollRect.GetComponent<HorizontalScrollSnap>().SetCurrentSnapItem(index, true);
        }

        void OnScrollCellChange(int index)
        {
            // The index is used as the weapon index, so the trailing "more" cell arrives as the
            // weapon count.
            selectedWeaponIndex = index;
            RefreshUI();
            
            EchoServiceLocator.singleton.SoundManager.PlayClip("Garage Car cycle");
        }

        /// <summary>
        /// Reads its index into weaponImage3DObjects, so SetupScrollViewContent must have run
        /// before it.
        /// </summary>
        void RefreshUI()
        {
            InventoryManager inventoryManager = EchoServiceLocator.singleton.InventoryManager;

            // The "more" cell has no weapon: its text and buttons are hidden, the "more" view is
            // shown and every 3D preview is hidden.
            if (selectedWeaponIndex >= inventoryManager.GetWeaponCount())
            {
                WeaponNameLabel.text = string.Empty;
                WeaponUpgradeButtonGameObject.SetActive(false);
                WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                WeaponInfoBacking.SetActive(false);
                WeaponMoreGameObject.SetActive(true);
                for (int i = 0; i < inventoryManager.GetWeaponCount(); i++)
                {
                    WeaponManifest weaponManifest = inventoryManager.GetWeaponManifest(i);
                    if (weaponManifest.Icon3D != null)
                    {
                        weaponImage3DObjects[i].SetActive(false);
                    }
                }
                return;
            }

            WeaponMoreGameObject.SetActive(false);


            GameInfo gameInfo = EchoServiceLocator.singleton.GameInfo;
            WeaponManifest selectedWeaponManifest = inventoryManager.GetWeaponManifest(selectedWeaponIndex);

            

            WeaponNameLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(selectedWeaponManifest.Name);
            if (selectedWeaponManifest.Icon3D != null)
            {
                // With a 3D icon, the 2D image is made transparent so the 3D preview shows in its
                // place.
                WeaponImage.color = Color.clear;
            }
            else
            {
                WeaponImage.color = Color.white;
                WeaponImage.sprite = selectedWeaponManifest.Icon;
            }
            
            // only display selected weapon 3d image
            for (int i = 0; i < inventoryManager.GetWeaponCount(); i++)
            {
                WeaponManifest weaponManifest = inventoryManager.GetWeaponManifest(i);
                if(weaponManifest.Icon3D != null)
                {
                    // Only the selected weapon's preview stays active, so two previews never show
                    // at once.
                    weaponImage3DObjects[i].SetActive(i == selectedWeaponIndex);
                }
                
            }
            

            int weaponLevel = gameInfo.GetWeaponLevel(selectedWeaponManifest.Id);
            // Stage 0 shows as STOCK; stage 2, for example, shows the STAGE text followed by 2.
            if (weaponLevel == 0)
            {
                WeaponStageTitleLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_STOCK");
            }
            else
            {
                WeaponStageTitleLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_STAGE") + " " + weaponLevel;
            }
            WeaponStageTitleButton.IntParam = selectedWeaponIndex;
            
            for (int i = 0; i < WeaponStageImages.Length; i++)
            {
                // The first weaponLevel images are tinted; at stage 2, images 0 and 1 get
                // WeaponStageEarnedColor.
                if (i < weaponLevel)
                {
                    WeaponStageImages[i].color = WeaponStageEarnedColor;
                }
                else
                {
                    WeaponStageImages[i].color = Color.white;
                }
            }

            string description = "loc_null_string";
            int weaponUpgradeCost = 0;
            // A next stage exists. A locked weapon shows its unlock level in place of an upgrade.
            // The cost stays 0, and is shown as 0, whenever no upgrade is offered.
            if (weaponLevel >= 0 && weaponLevel < selectedWeaponManifest.GetNumberUpgradeLevels() - 1)
            {
                if (gameInfo.GetWeaponUnlocked(selectedWeaponManifest.Id))
                {
                    description = selectedWeaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeDescription;
                    weaponUpgradeCost = selectedWeaponManifest.GetUpgradeLevel(weaponLevel + 1).UpgradeCost;

                    WeaponUpgradeButtonGameObject.SetActive(true);
                    WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                    WeaponInfoBacking.SetActive(true);
                }
                else
                {
                    WeaponUnlockAtLevelLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_UNLOCKS_AT_LEVEL") + " " + gameInfo.GetWeaponUnlockLevel(selectedWeaponManifest.Id);

                    WeaponUpgradeButtonGameObject.SetActive(false);
                    WeaponUnlockAtLevelButtonGameObject.SetActive(true);
                    WeaponInfoBacking.SetActive(false);
                }
            }
            else
            {
                // At the last stage there is no upgrade or unlock button, only the MAX text.
                description = "loc_MAX";
                WeaponUpgradeButtonGameObject.SetActive(false);
                WeaponUnlockAtLevelButtonGameObject.SetActive(false);
                WeaponInfoBacking.SetActive(true);
            }

            WeaponStageDescriptionLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(description);
            WeaponStageCostLabel.text = weaponUpgradeCost.ToString();
            // N0 adds group separators and drops decimals, so 12500 becomes 12,500 under an
            // English culture.
            TotalCoinLabel.text = gameInfo.GetRequiredInfoItemInt("TotalCoins").ToString("N0");

            List<int> upgradeFTUENotifications = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications();
            if (upgradeFTUENotifications.Contains(selectedWeaponIndex))
            {
                // GetChild(index) works because the cells are children in weapon order and no old
                // cells are left among them.
                WeaponSelectCell cell = WeaponSelectScrollRect.content.GetChild(selectedWeaponIndex).GetComponent<WeaponSelectCell>();
                cell.BadgeImage.gameObject.SetActive(false);

                // The flag is stored as the string form of true, so it is compared with
                // true.ToString().
                bool hasSeenForceWeaponUpgradeFTUE = EchoServiceLocator.singleton.GameInfo.GetInventoryValueForKey("FTUECategory", "HasSeenForceWeaponUpgradeFTUE") == true.ToString();
                if (hasSeenForceWeaponUpgradeFTUE == false)
                {
                    // The notification is not marked seen here; HideUpgradeForceFlow does that
                    // when the upgrade button is pressed.
                    ShowUpgradeForceFlow();
                }
                else
                {
                    EchoServiceLocator.singleton.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(selectedWeaponIndex);
                }
            }
        }

        /// <summary>
        /// Locks navigation and opens the pointer child dialog aimed at the upgrade button, offset
        /// 300 units to its left and rotated -90 degrees about z.
        /// </summary>
        void ShowUpgradeForceFlow()
        {
            inForceFlow = true;

            EnableStuffForForceUpgradeFlow(false);
            FTUEForceFlowPointer.PointerParameters parameters = new FTUEForceFlowPointer.PointerParameters()
            {
                Offset = new Vector3(-300, 0),
                Target = WeaponUpgradeButtonGameObject.transform as RectTransform,
                Rotation = new Vector3(0, 0, -90)
            };
            var pointer = UIManager.singleton.GetChildDialog("FTUEForceFlowPointer", true) as FTUEForceFlowPointer;
            pointer.Setup(parameters);
        }

        void HideUpgradeForceFlow()
        {
            // Does nothing outside the forced flow, so ordinary upgrade presses pass straight
            // through.
            if (inForceFlow)
            {
                inForceFlow = false;
                EnableStuffForForceUpgradeFlow(true);
                EchoServiceLocator.singleton.FTUEManager.SetHasSeenWeaponUpgradeFTUENotification(selectedWeaponIndex);
                UIManager.singleton.CloseDialog("FTUEForceFlowPointer");
                // Storing this flag keeps later RefreshUI calls from starting the flow again.
                EchoServiceLocator.singleton.GameInfo.AddInventoryItemToCategory("FTUECategory", "HasSeenForceWeaponUpgradeFTUE", true.ToString());
            }
        }

        void EnableStuffForForceUpgradeFlow(bool enabled)
        {
            // The back button, the scrolling and every button inside the scroller are switched off
            // or on together.
            BackButton.interactable = enabled;
            WeaponSelectScrollRect.enabled = enabled;
            var buttons = WeaponSelectScrollRect.GetComponentsInChildren<Button>();
            foreach (var item in buttons)
            {
                item.interactable = enabled;
            }
        }

        /// <summary>
        /// Lays the cells out left to right by adding up their widths. With 200-wide cells and
        /// three weapons, the cells sit at 0, 200 and 400, the "more" cell at 600, and the content
        /// becomes 800 wide.
        /// </summary>
        public void SetupScrollViewContent()
        {
            ClearScrollViewContent();

            List<int> upgradeFTUENotifications = EchoServiceLocator.singleton.FTUEManager.GetWeaponsWithUpgradeFTUENotifications();

            float width = 0;
            for (int i = 0; i < EchoServiceLocator.singleton.InventoryManager.GetWeaponCount(); i++)
            {
                WeaponManifest weaponManifest = EchoServiceLocator.singleton.InventoryManager.GetWeaponManifest(i);
                GameObject cellGameObject = GameObject.Instantiate(WeaponSelectCellPrefab);
                RectTransform rt = cellGameObject.GetComponent<RectTransform>();
                // Passing false keeps the prefab's local layout instead of its world position.
                rt.SetParent(WeaponSelectScrollRect.content, false);
                rt.anchoredPosition = new Vector2(width, rt.anchoredPosition.y);
                width += rt.rect.width;
                if (weaponManifest.Icon3D != null)
                {
                    // hide the 2D image
                    cellGameObject.GetComponentInChildren<Image>().color = Color.clear;
                    // setup the 3D image
                    WeaponUIItem weaponIconSelectItem = GameObject.Instantiate(weaponManifest.Icon3D).GetComponent<WeaponUIItem>();
                    weaponIconSelectItem.transform.SetParent(rt);
                    // Centered across the cell by half its width, keeping the prefab's own y and
                    // z.
                    weaponIconSelectItem.transform.localPosition = new Vector3(rt.rect.width / 2.0f, weaponManifest.Icon3D.transform.localPosition.y, weaponManifest.Icon3D.transform.localPosition.z);
                    // The prefab's local rotation is applied as this copy's world rotation.
                    weaponIconSelectItem.transform.eulerAngles = weaponManifest.Icon3D.transform.localEulerAngles;
                    weaponIconSelectItem.transform.localScale = weaponManifest.Icon3D.transform.localScale;

                    // A locked weapon is drawn fully gray with its default effects off; an
                    // unlocked one has no gray.
                    if (EchoServiceLocator.singleton.GameInfo.GetWeaponUnlocked(weaponManifest.Id) == false)
                    {
                        // grayed
                        weaponIconSelectItem.EnableDefaultEffects(false);
                        weaponIconSelectItem.SetGrayness(1f);
                    }
                    else
                    {
                        weaponIconSelectItem.SetGrayness(0);
                    }



                    // setup the 3D image on the main window
                    weaponIconSelectItem = GameObject.Instantiate(weaponManifest.Icon3D).GetComponent<WeaponUIItem>();
                    weaponIconSelectItem.transform.SetParent(WeaponImage.transform);
                    // The large preview keeps the prefab's x and y but doubles its z.
                    weaponIconSelectItem.transform.localPosition = new Vector3(weaponManifest.Icon3D.transform.localPosition.x, weaponManifest.Icon3D.transform.localPosition.y, weaponManifest.Icon3D.transform.localPosition.z * 2);
                    weaponIconSelectItem.transform.eulerAngles = weaponManifest.Icon3D.transform.localEulerAngles;
                    weaponIconSelectItem.transform.localScale = weaponManifest.Icon3D.transform.localScale * Weapon3DImageScale;
                    
                    if (EchoServiceLocator.singleton.GameInfo.GetWeaponUnlocked(weaponManifest.Id) == true)
                    {
                        weaponIconSelectItem.EnableSelectedEffects(true);
                        weaponIconSelectItem.SetGrayness(0f);
                    }
                    else
                    {
                        // grayed
                        weaponIconSelectItem.EnableDefaultEffects(false);
                        weaponIconSelectItem.SetGrayness(1f);
                    }

                    // Starts hidden, since RefreshUI shows only the selected preview.
                    // Dictionary.Add throws on a key that is already present, which is why
                    // ClearScrollViewContent empties the map.
                    weaponIconSelectItem.gameObject.SetActive(false);
                    weaponImage3DObjects.Add(i, weaponIconSelectItem.gameObject);
                }
                else
                {
                    cellGameObject.GetComponentInChildren<Image>().color = Color.white;
                    cellGameObject.GetComponentInChildren<Image>().sprite = weaponManifest.Icon;
                }
                // This index comes back as the parameter of the select button press.
                cellGameObject.GetComponentInChildren<SignalButton>().IntParam = i;
                // The badge shows only for weapons with a pending upgrade notification.
                cellGameObject.GetComponent<WeaponSelectCell>().BadgeImage.gameObject.SetActive(upgradeFTUENotifications.Contains(i));
            }

            // The "more" cell gets only a sprite; no index is assigned to its button.
            GameObject moreCellGameObject = GameObject.Instantiate(WeaponSelectCellPrefab);
            RectTransform moreRT = moreCellGameObject.GetComponent<RectTransform>();
            moreRT.SetParent(WeaponSelectScrollRect.content, false);
            moreRT.anchoredPosition = new Vector2(width, moreRT.anchoredPosition.y);
            width += moreRT.rect.width;
            moreCellGameObject.GetComponentInChildren<Image>().color = Color.white;
            moreCellGameObject.GetComponentInChildren<Image>().sprite = MoreSprite;

            // set content size width for the correct number of cells
            WeaponSelectScrollRect.content.sizeDelta = new Vector2(width, WeaponSelectScrollRect.content.sizeDelta.y);

            // An unset, negative or "more" index falls back to the first weapon.
            if (selectedWeaponIndex < 0 || selectedWeaponIndex >= EchoServiceLocator.singleton.InventoryManager.GetWeaponCount())
            {
                selectedWeaponIndex = 0;
            }
        }

        /// <summary>
        /// Destroys every cell and every large preview, so the next build starts from nothing.
        /// </summary>
        void ClearScrollViewContent()
        {
            //Destroy old cell game objects
            List<Transform> cellTransformsToRemove = new List<Transform>();
            for (int i = 0; i < WeaponSelectScrollRect.content.childCount; i++)
            {
                cellTransformsToRemove.Add(WeaponSelectScrollRect.content.GetChild(i));
            }
            for (int i = 0; i < cellTransformsToRemove.Count; i++)
            {
                GameObject.Destroy(cellTransformsToRemove[i].gameObject);
            }
            // Destroy waits for the end of the frame; detached now, the old cells no longer take the
            // child indexes of the new ones.
            WeaponSelectScrollRect.content.DetachChildren();

            // The main-view previews live under the weapon image, not in the cells.
            foreach (GameObject preview in weaponImage3DObjects.Values)
            {
                GameObject.Destroy(preview);
            }
            // Emptied so the next build can Add the same weapon indexes again.
            weaponImage3DObjects.Clear();
        }



        /// <summary>
        /// Opens the coin purchase dialog in place of this one.
        /// </summary>
        public void OnCoinsButtonPressed()
        {
            UIManager.singleton.SwapDialogs("CoinPurchaseDialog", "WeaponsDialog");
        }

	}
}
