/*
 * Turns raw touches into named signals sent through EchoInputSignalManager, once per frame. In the
 * garage state only the first touch is read, and its horizontal pixel motion is sent as
 * "GarageMove". In other states, unless the game is paused or the debug menu is open, up to two
 * touches are tracked. Each touch has its own previous position, net and summed travel in inches,
 * and two swipe flags. A touch sends "MoveLeft" or "MoveRight" while it drags sideways, and on
 * release a swipe up, a swipe down or a tap. A touch that lies in a rectangle registered through
 * AddCullArea is ignored for that frame.
 */
using UnityEngine;
using Echo;
using System.Collections.Generic;
using VelvaLia.Util.API;

namespace Echo
{
	public class InputManagerIPhone : MonoBehaviour, IESPInput
	{
		/// <summary>
		/// This is measured in inches, because every non-garage delta passes through ToInches. A
		/// swipe's net vertical travel must exceed it, and each summed axis must stay under it for
		/// a tap.
		/// </summary>
		private readonly float SwipeUpDownThreshold = 0.15f;
		/// <summary>
		/// A touch sends no move signals until its horizontal travel, summed without sign, passes
		/// this many inches.
		/// </summary>
		private readonly float FirstMoveDeadZone = 0.05f;
		private List<Rect> m_touchCullRects = new List<Rect> ();
		/// <summary>
		/// This is net signed travel since Began, so opposite moves cancel. The Abs fields instead
		/// add the size of every step, so they only grow, and the tap test uses them.
		/// </summary>
		private Vector2 m_totalTouch0Delta;
		private Vector2 m_totalTouch0AbsDelta;
		private Vector2 m_totalTouch1Delta;
		private Vector2 m_totalTouch1AbsDelta;
		/// <summary>
		/// These are set to true on Began. They are cleared during the touch when its travel turns
		/// out mostly horizontal or passes the threshold in the other direction.
		/// </summary>
		private bool m_okToSwipeUp0 = true;
		private bool m_okToSwipeDown0 = true;
		private bool m_okToSwipeUp1 = true;
		private bool m_okToSwipeDown1 = true;
		private Vector2 m_previousPosition0;
		private Vector2 m_previousPosition1;
		private bool inDebugMenu = false;

		void Awake()
		{
			EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuShow", OnDebugMenuShow);
			EchoSignalManager.Instance.SubscribeToSignal("kDebugMenuClose", OnDebugMenuClose);
		}

		void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal("kDebugMenuShow", OnDebugMenuShow);
			EchoSignalManager.Instance.UnsubscribeToSignal("kDebugMenuClose", OnDebugMenuClose);
		}

		void OnDebugMenuShow()
		{
			inDebugMenu = true;
		}

		void OnDebugMenuClose()
		{
			inDebugMenu = false;
		}

		Vector2 ToInches(Vector2 _inputVec)
		{
			// Pixels per inch are Screen.dpi divided by the resolution divisor. At 326 dpi and
			// divisor 2, a 163-pixel move becomes 1 inch.
			return _inputVec / (Screen.dpi / EchoServiceLocator.singleton.PerformanceManager.ResolutionDivisor);
		}
		
		public void Update()
		{
			if (EchoStateMachine.s_currentState == "GarageState")
			{
				if (Input.touchCount > 0 && !InputInTouchCullRect(Input.GetTouch(0)))
				{
					Touch touch = Input.GetTouch(0);
					switch (touch.phase)
					{
					case TouchPhase.Began: 
						m_totalTouch0Delta = Vector2.zero;
						m_totalTouch0AbsDelta = Vector2.zero;
						m_previousPosition0 = touch.position;
						EchoInputSignalManager.Instance.EmitSignal("InputBegan", 0);
						break;
					case TouchPhase.Moved:
						Vector2 delta = touch.position - m_previousPosition0;
						m_previousPosition0 = touch.position;
						m_totalTouch0Delta += delta;
						m_totalTouch0AbsDelta.x += Mathf.Abs(delta.x);
						// This is sent on every Moved frame with no dead zone. Its value is this
						// frame's signed x step in pixels.
						EchoInputSignalManager.Instance.EmitSignal("GarageMove", delta.x);
						break;
					// A resting finger is still held.
					case TouchPhase.Stationary:
						break;
					// Ended and Canceled fall here, so "InputEnded" fires when the finger is released.
					default:
						EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
						break;
					}
				}
			}
			else
			{
				// While paused or in the debug menu, no touch state is updated, so nothing is sent
				// for those frames.
				if (EchoStateMachine.s_currentState == "PauseState" || inDebugMenu) return;

				if (Input.touchCount > 0 && !InputInTouchCullRect(Input.GetTouch(0)))
				{
					Touch touch = Input.GetTouch(0);
					switch (touch.phase)
					{
					case TouchPhase.Began: 
						EchoInputSignalManager.Instance.EmitSignal("InputBegan", 0);
						m_totalTouch0Delta = Vector2.zero;
						m_totalTouch0AbsDelta = Vector2.zero;
						m_okToSwipeUp0 = m_okToSwipeDown0 = true;
						m_previousPosition0 = touch.position;
						break;
					case TouchPhase.Moved: 
						Vector2 delta = ToInches(touch.position - m_previousPosition0);
						m_previousPosition0 = touch.position;
						m_totalTouch0Delta += delta;
						m_totalTouch0AbsDelta.x += Mathf.Abs(delta.x);
						m_totalTouch0AbsDelta.y += Mathf.Abs(delta.y);
						// A move signal needs this frame's step to be more horizontal than
						// vertical and the touch's summed sideways travel to be past the dead
						// zone. The value is the signed x step in inches, negative for left.
						if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && m_totalTouch0AbsDelta.x > FirstMoveDeadZone)
						{
							if (delta.x > 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveRight", delta.x);
							}
							else if (delta.x < 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveLeft", delta.x);
							}
						}
						// Once net travel is more horizontal than vertical on any frame, both
						// swipes stay disabled until the next Began, even if later movement turns
						// vertical.
						if (Mathf.Abs(m_totalTouch0Delta.x) > Mathf.Abs(m_totalTouch0Delta.y))
						{
							m_okToSwipeDown0 = m_okToSwipeUp0 = false;
						}
						// Passing the threshold upward rules out a swipe down, and passing it
						// downward rules out a swipe up. A stroke that crosses it both ways
						// therefore gives neither swipe.
						if (m_totalTouch0Delta.y > SwipeUpDownThreshold) 
						{
							m_okToSwipeDown0 = false;
						}
						if (m_totalTouch0Delta.y < -SwipeUpDownThreshold) 
						{
							m_okToSwipeUp0 = false;
						}
						break;
					case TouchPhase.Ended: 
						// The lift frame's movement is accumulated and tested exactly as in Moved,
						// so the final step counts toward the swipe and tap decisions.
						delta = ToInches(touch.position - m_previousPosition0);
						m_previousPosition0 = touch.position;
						m_totalTouch0Delta += delta;
						m_totalTouch0AbsDelta.x += Mathf.Abs(delta.x);
						m_totalTouch0AbsDelta.y += Mathf.Abs(delta.y);
						if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && m_totalTouch0AbsDelta.x > FirstMoveDeadZone)
						{
							if (delta.x > 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveRight", delta.x);
							}
							else if (delta.x < 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveLeft", delta.x);
							}
						}
						if (Mathf.Abs(m_totalTouch0Delta.x) > Mathf.Abs(m_totalTouch0Delta.y))
						{
							m_okToSwipeDown0 = m_okToSwipeUp0 = false;
						}
						if (m_totalTouch0Delta.y > SwipeUpDownThreshold) 
						{
							m_okToSwipeDown0 = false;
						}
						if (m_totalTouch0Delta.y < -SwipeUpDownThreshold) 
						{
							m_okToSwipeUp0 = false; 
						}
						// Example: a net of (0.05, 0.3) inches keeps the up flag, because |x| <
						// |y| and y only went past +0.15. So kShootSwipeUp fires.
						if (m_totalTouch0Delta.y > SwipeUpDownThreshold && m_okToSwipeUp0)
						{
							EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
						}
						else if (m_totalTouch0Delta.y < -SwipeUpDownThreshold && m_okToSwipeDown0)
						{
							EchoInputSignalManager.Instance.EmitSignal("kShootSwipeDown");
						}
						// A tap needs both summed axes under 0.15 inch. A swipe needs net |y|
						// above 0.15, and summed y is never less than net |y|, so one touch never
						// gives both.
						if (Mathf.Abs(m_totalTouch0AbsDelta.x) < SwipeUpDownThreshold && Mathf.Abs(m_totalTouch0AbsDelta.y) < SwipeUpDownThreshold)
						{
							EchoInputSignalManager.Instance.EmitSignal("ShootTap");
						}
						EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
						// If a second touch is still down outside the cull rects, its previous
						// position, totals and flags are copied into slot 0. Its gesture then
						// continues from its own history when it is next read as touch 0.
						if (Input.touchCount > 1)
						{
							Touch touch1 = Input.GetTouch(1);
							if (!InputInTouchCullRect(touch1))
							{
								m_previousPosition0 = m_previousPosition1;
								m_totalTouch0Delta = m_totalTouch1Delta;
								m_totalTouch0AbsDelta = m_totalTouch1AbsDelta;
								m_okToSwipeDown0 = m_okToSwipeDown1;
								m_okToSwipeUp0 = m_okToSwipeUp1;
							}
						}
						break;
					}
				}
				// Touch 1 follows the same rules as touch 0, except that "InputBegan" and
				// "InputEnded" carry index 1. Its Ended case also emits a second "InputEnded" 1.
				if (Input.touchCount > 1 && !InputInTouchCullRect(Input.GetTouch(1)))
				{
					Touch touch = Input.GetTouch(1);
					if (InputInTouchCullRect(touch)) return;
					switch (touch.phase)
					{
					case TouchPhase.Began: 
						EchoInputSignalManager.Instance.EmitSignal("InputBegan", 1);
						m_totalTouch1Delta = new Vector2(0, 0);
						m_totalTouch1AbsDelta = new Vector2(0, 0);
						m_okToSwipeUp1 = m_okToSwipeDown1 = true;
						m_previousPosition1 = touch.position;
						break;
					case TouchPhase.Moved: 
						Vector2 delta = ToInches(touch.position - m_previousPosition1);
						m_previousPosition1 = touch.position;
						m_totalTouch1Delta += delta;
						m_totalTouch1AbsDelta.x += Mathf.Abs(delta.x);
						m_totalTouch1AbsDelta.y += Mathf.Abs(delta.y);
						if (Mathf.Abs(m_totalTouch1Delta.x) > Mathf.Abs(m_totalTouch1Delta.y))
						{
							m_okToSwipeDown1 = m_okToSwipeUp1 = false;
						}
						if (m_totalTouch1Delta.y > SwipeUpDownThreshold) 
						{
							m_okToSwipeDown1 = false;
						}
						if (m_totalTouch1Delta.y < -SwipeUpDownThreshold) 
						{
							m_okToSwipeUp1 = false; 
						}
						if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && m_totalTouch1AbsDelta.x > FirstMoveDeadZone)
						{
							if (delta.x > 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveRight", delta.x);
							}
							else if (delta.x < 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveLeft", delta.x);
							}
						}
						break;
					case TouchPhase.Ended: 
						EchoInputSignalManager.Instance.EmitSignal("InputEnded", 1);
						delta = ToInches(touch.position - m_previousPosition1);
						m_previousPosition1 = touch.position;
						m_totalTouch1Delta += delta;
						m_totalTouch1AbsDelta.x += Mathf.Abs(delta.x);
						m_totalTouch1AbsDelta.y += Mathf.Abs(delta.y);
						if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && m_totalTouch1AbsDelta.x > FirstMoveDeadZone)
						{
							if (delta.x > 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveRight", delta.x);
							}
							else if (delta.x < 0)
							{
								EchoInputSignalManager.Instance.EmitSignal("MoveLeft", delta.x);
							}
						}
						if (Mathf.Abs(m_totalTouch1Delta.x) > Mathf.Abs(m_totalTouch1Delta.y))
						{
							m_okToSwipeDown1 = m_okToSwipeUp1 = false;
						}
						if (m_totalTouch1Delta.y > SwipeUpDownThreshold) 
						{
							m_okToSwipeDown1 = false;
						}
						if (m_totalTouch1Delta.y < -SwipeUpDownThreshold) 
						{
							m_okToSwipeUp1 = false; 
						}
						if (m_totalTouch1Delta.y > SwipeUpDownThreshold && m_okToSwipeUp1)
						{
							EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
						}
						else if (m_totalTouch1Delta.y < -SwipeUpDownThreshold && m_okToSwipeDown1)
						{
							EchoInputSignalManager.Instance.EmitSignal("kShootSwipeDown");
						}
						if (Mathf.Abs(m_totalTouch1AbsDelta.x) < SwipeUpDownThreshold && Mathf.Abs(m_totalTouch1AbsDelta.y) < SwipeUpDownThreshold)
						{
							EchoInputSignalManager.Instance.EmitSignal("ShootTap");
						}
						EchoInputSignalManager.Instance.EmitSignal("InputEnded", 1);
						break;
					}
				}
			}
		}

		public void AddCullArea(Rect area)
		{
			// Rectangles are in screen pixels and are compared with Touch.position. They only
			// accumulate; nothing removes them.
			m_touchCullRects.Add(area);
		}

		/// <summary>
		/// This is tested every frame at the touch's current position, so a touch dragged into a
		/// rectangle is skipped only for those frames.
		/// </summary>
		bool InputInTouchCullRect(Touch touch)
		{
			for (int i = 0; i < m_touchCullRects.Count; i++)
			{
				if (m_touchCullRects[i].Contains(touch.position))
				{
					return true;
				}
			}
			return false;
		}
	}
}
