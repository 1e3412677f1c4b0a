/*
 * Shows the active missions as a column of cells and cycles them through animated slide-in and
 * slide-out passes. RefreshCells builds or reuses one cell per active mission slot and slides the
 * new cells in. OnSlideInComplete then slides out any trashed or completed mission, and any W2E
 * cell whose slot now holds a manifest, and queues those cells in toDestroy. OnSlideOutComplete
 * calls RefreshCells again while anything was queued, and the loop ends in OnAllSlidingComplete.
 * Mission-complete and refresh signals, and trash presses, re-enter the loop at the slide-out
 * step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using VelvaLia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Echo;

namespace Echo
{
	public class MissionsDialogController : UIDialogBase
	{
		/// <summary>
		/// Horizontal offset in local units: cells slide in from +1600 and slide out to -1600.
		/// </summary>
		private const float kCellAnimMoveDistance = 1600;
		public const float kCellAnimMoveTime = 0.6f;
		public const float kCellAnimMoveDelay = 0.3f;
		/// <summary>
		/// Wait before the first slide-out that follows a slide-in, so a completed mission stays
		/// visible for 2 s before it leaves; later cells still stagger by kCellAnimMoveDelay.
		/// </summary>
		public const float kCellAnimClearMoveDelay = 2.0f;

		[SerializeField] private Text CoinLabel = null;
		[SerializeField] private Text MissionUnlockTimeLabel = null;
		[SerializeField] private MissionsDialogCell CellPrefab = null;
		[SerializeField] private MissionsDialogW2ECell W2ECellPrefab = null;
		[SerializeField] private Transform CellHolder = null;
		[SerializeField] private GameObject InputBlocker = null;

		/// <summary>
		/// Set from the OnShow parameter; when true, finishing all slides moves on to the results
		/// dialog instead of returning control to the player.
		/// </summary>
		private bool isFromGame = false;

		/// <summary>
		/// Cells that have slid out, waiting for the next RefreshCells to destroy and replace them;
		/// that call then clears the list.
		/// </summary>
		private List<GameObject> toDestroy = new List<GameObject>();
		/// <summary>
		/// Cell indices queued by trash presses, used and cleared by the next OnSlideInComplete.
		/// </summary>
		private List<int> toTrash = new List<int>();

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			if (parameter != null) 
			{
				// A non-null parameter must be a boxed bool or the cast throws; null keeps the
				// previous value.
				isFromGame = (bool) parameter;
			}

			// Input stays blocked until OnAllSlidingComplete, so no button can start another pass
			// in the middle of an animation.
			InputBlocker.SetActive(true);
			CoinLabel.text = EchoServiceLocator.singleton.GameInfo.GetRequiredInfoItemInt("TotalCoins").ToString("N0");

			RefreshCells();

			StartCoroutine(MissionRefreshTimerUpdate());

			// Register callbacks
			EchoSignalManager.Instance.SubscribeToSignal<MissionManifest>("MissionComplete", OnMissionComplete);
			EchoSignalManager.Instance.SubscribeToSignal("MissionRefresh", OnMissionsRefreshed);

			// Static call into the Android Java side with the "mission" tag.
			AndroidJavaClass jc = new AndroidJavaClass ("com.zalnerio.pro.MainActivity");
			jc.CallStatic ("ShowMsg", "mission");
		}

		public override void OnClose()
		{
			base.OnClose();

			// Unregister callbacks
			EchoSignalManager.Instance.UnsubscribeToSignal<MissionManifest>("MissionComplete", OnMissionComplete);
			// Removing the same handlers stops signals from reaching this dialog while it is
			// closed.
			EchoSignalManager.Instance.UnsubscribeToSignal("MissionRefresh", OnMissionsRefreshed);
		}

		/// <summary>
		/// Shows the time until missions refresh and hides the label when there is no time string.
		/// It runs again every 0.1 s of scaled time, and each pass starts the next one as a new
		/// coroutine instead of looping.
		/// </summary>
		private IEnumerator MissionRefreshTimerUpdate()
		{
			string timeString = EchoServiceLocator.singleton.MissionManager.GetRefreshTimeString();
			if (string.IsNullOrEmpty(timeString))
			{
				MissionUnlockTimeLabel.gameObject.SetActive(false);
			}
			else
			{
				MissionUnlockTimeLabel.gameObject.SetActive(true);
				MissionUnlockTimeLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_NEW_MISSION_XX", timeString);
			}

			yield return new WaitForSeconds(0.1f);

			StartCoroutine(MissionRefreshTimerUpdate());
		}

		private void OnMissionsRefreshed()
		{
			OnSlideInComplete(false);
		}

		/// <summary>
		/// A trash press marks the mission Trashed, queues the cell index and runs the slide-out at
		/// once, without the clear delay, with input blocked again until all sliding finishes.
		/// </summary>
		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			switch (buttonType)
			{
			case "MissionsDialogCell_Trash":
					// Marks the manifest at the pressed cell's index Trashed, then queues the same
					// index for slide-out.
					EchoServiceLocator.singleton.MissionManager.GetActiveManifests()[(int) parameter].CurrentState = MissionManifest.MissionState.Trashed;
					toTrash.Add((int) parameter);
					InputBlocker.SetActive(true);
					OnSlideInComplete(false);
					break;

			// The watch button only makes a static Android call tagged "video_mission"; no dialog
			// state changes here.
			case "MissionsDialogW2ECell_Watch":
					AndroidJavaClass jc = new AndroidJavaClass ("com.zalnerio.pro.MainActivity");
					jc.CallStatic ("ShowMsg", "video_mission");
				break;
			}
		}

		private void OnMissionComplete(MissionManifest completedMission)
		{
			OnSlideInComplete(false);
		}
			
		/// <summary>
		/// Walks active mission slots by index and pairs slot i with the ith existing cell. A cell
		/// queued in toDestroy is destroyed and replaced; an empty slot (null manifest) gets a W2E
		/// cell and a filled slot gets a normal cell. Only new cells animate, each starting 0.3 s
		/// after the one before: three new cells start at 0, 0.3 and 0.6 s, and the sequence ends
		/// at 1.2 s.
		/// </summary>
		private void RefreshCells()
		{
			List<MissionsDialogCell> newCells = new List<MissionsDialogCell>();

			List<MissionManifest> activeMissions = EchoServiceLocator.singleton.MissionManager.GetActiveManifests();

			// Create a list of all the cells we have.
			List<MissionsDialogCell> currentCells = new List<MissionsDialogCell>(GetCells());

			for (int i = 0; i < activeMissions.Count; i++)
			{
				MissionManifest currentManifest = activeMissions[i];
				MissionsDialogCell currentCell = null;

				if (currentCells.Count > i)
				{
					currentCell = currentCells[i];
				}

				// Destroy unlocked cells
				if (currentCell != null && toDestroy.Contains(currentCell.gameObject))
				{
					GameObject.Destroy(currentCell.gameObject);
					currentCell = null;
				}

				// With a null manifest and no reusable cell, a W2E cell is made; the next check
				// then finds a cell and skips the normal prefab.
				if (currentCell == null && currentManifest == null)
				{
					currentCell = GameObject.Instantiate(W2ECellPrefab);
					newCells.Add(currentCell);
				}

				if (currentCell == null)
				{
					currentCell = GameObject.Instantiate(CellPrefab);
					newCells.Add(currentCell);
				}

				// Setup runs on reused cells too, so an existing cell is rebound to whatever
				// manifest now sits at its index.
				currentCell.Setup(activeMissions[i], i);

				currentCell.transform.SetParent(CellHolder, false);
				// Setting the sibling index keeps the visual order the same as the slot order,
				// since parenting appends a cell at the end.
				currentCell.transform.SetSiblingIndex(i);
			}

			toDestroy.Clear();

			// Animate the new cells in
			Sequence s = DOTween.Sequence();
			// Unscaled update, so the sequence runs even when Time.timeScale is 0.
			s.SetUpdate(true);
			float delay = 0;
			for (int i = 0; i < newCells.Count; i++)
			{
				RectTransform childCell = newCells[i].transform.GetChild(0) as RectTransform;
				// From() makes each tween start at x = 1600 and end at the cell's laid-out
				// position.
				s.Insert(delay, childCell.DOLocalMoveX(kCellAnimMoveDistance, kCellAnimMoveTime).From().SetUpdate(true).OnStart(() =>
				{
					EchoServiceLocator.singleton.SoundManager.PlayClip("New Mission Slide");
				}));

				delay += kCellAnimMoveDelay;
			}

			s.OnComplete(() => OnSlideInComplete(true));
			s.Play();
		}

		/// <summary>
		/// Slides out every slot that must go: an index queued in toTrash, a W2E cell whose slot
		/// now has a manifest, or a manifest in the Complete state. It expects at least as many
		/// cells as active slots. With useDelay true and slots 1 and 2 complete, their tweens start
		/// at 2.0 s and 2.3 s.
		/// </summary>
		private void OnSlideInComplete(bool useDelay)
		{
			List<MissionManifest> activeMissions = EchoServiceLocator.singleton.MissionManager.GetActiveManifests();

			Sequence s = DOTween.Sequence();
			s.SetUpdate(true);
			float delay = useDelay ? kCellAnimClearMoveDelay : 0;

			List<MissionsDialogCell> currentCells = new List<MissionsDialogCell>(GetCells());

			for (int i = 0; i < activeMissions.Count; i++)
			{
				if (toTrash.Contains(i) || (activeMissions[i] != null && currentCells[i] is MissionsDialogW2ECell) || 
					(activeMissions[i] != null && activeMissions[i].CurrentState == MissionManifest.MissionState.Complete))
				{
					// A W2E cell has no mission of its own, so only real missions are removed from
					// the manager.
					if (!(currentCells[i] is MissionsDialogW2ECell))
					{
						EchoServiceLocator.singleton.MissionManager.RemoveMission(activeMissions[i]);
					}
					toDestroy.Add(currentCells[i].gameObject);

					Tweener tween = (currentCells[i].transform.GetChild(0) as RectTransform).DOLocalMoveX(-kCellAnimMoveDistance, kCellAnimMoveTime).SetUpdate(true).OnStart(() =>
						{
							EchoServiceLocator.singleton.SoundManager.PlayClip("New Mission Slide");
						});

					s.Insert(delay, tween);
					delay += kCellAnimMoveDelay;
				}
			}
			// Cleared after the loop so each queued trash is handled once.
			toTrash.Clear();

			s.OnComplete(OnSlideOutComplete);
			s.Play();
		}

		/// <summary>
		/// If anything slid out, RefreshCells rebuilds those slots, which leads to another slide-in
		/// and slide-out pass; an empty toDestroy ends the cycle.
		/// </summary>
		private void OnSlideOutComplete()
		{
			if (toDestroy.Count > 0)
			{
				RefreshCells();
			}
			else
			{
				OnAllSlidingComplete();
			}
		}

		private void OnAllSlidingComplete()
		{
			if (isFromGame)
			{
				// Emits the state trigger before swapping this dialog for the results dialog.
				EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "Go To Results");
				UIManager.singleton.SwapDialogs("ResultsDialog2", "MissionsDialog");
			}
			else
			{
				InputBlocker.SetActive(false);
			}
		}


		private MissionsDialogCell[] GetCells()
		{
			return GetComponentsInChildren<MissionsDialogCell>();
		}

		/// <summary>
		/// Linear search by ManifestId; returns null when no cell matches.
		/// </summary>
		private MissionsDialogCell GetCell(string missionId)
		{
			MissionsDialogCell[] cells = this.GetCells();
			for(int i = 0; i < cells.Length; i++)
			{
				if (cells[i].ManifestId == missionId) return cells[i];
			}
			return null;
		}

		/// <summary>
		/// Same search, but returns the cell's position in child order, or -1 when none matches.
		/// </summary>
		private int GetCellIndex(string missionId)
		{
			MissionsDialogCell[] cells = this.GetCells();
			for(int i = 0; i < cells.Length; i++)
			{
				if (cells[i].ManifestId == missionId) return i;
			}
			return -1;
		}

		public void ExeMission(string str){

			MissionManager mm = EchoServiceLocator.singleton.MissionManager;
			// Stores the current local time as the mission refresh time.
			mm.SetRefreshTime(System.DateTime.Now);


		}
	}
}
