/*
 * Produces the same signals as touch input from a keyboard and mouse. Arrow keys pan by a fixed
 * amount each frame. X, Z, Space, C and V send touch begin and end, tap and swipe signals. A
 * left-button drag sends horizontal moves in inches. Nothing is sent while paused or in the debug
 * menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Echo;
using VelvaLia.Util.API;

namespace Echo
{
	public class InputManagerKeyboard : MonoBehaviour, IESPInput
	{
		private Vector3 m_touchPosition;
		private Vector3 m_touchDelta;
		private Vector3 m_totalTouchDelta;
		private List<Rect> m_touchCullRects = new List<Rect> ();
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

		bool CheckKeyDown()
		{
			return (Input.GetKey (KeyCode.UpArrow) || Input.GetKey (KeyCode.DownArrow) || Input.GetKey (KeyCode.LeftArrow) || Input.GetKey (KeyCode.RightArrow));
		}

		public void Update()
		{
			if (EchoStateMachine.s_currentState == "PauseState" || inDebugMenu) return;
			const float PAN_AMOUNT = 0.075f;

			bool shift = Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift);

			// The else-if chain sends one direction per frame, with priority up, down, left,
			// right. Its value is PAN_AMOUNT signed by direction.
			if (Input.GetKey(KeyCode.UpArrow))
			{
				EchoInputSignalManager.Instance.EmitSignal("MoveUp", PAN_AMOUNT);
			}
			else if (Input.GetKey(KeyCode.DownArrow))
			{
				EchoInputSignalManager.Instance.EmitSignal("MoveDown", -PAN_AMOUNT);
			}
			else if (Input.GetKey(KeyCode.LeftArrow))
			{
				EchoInputSignalManager.Instance.EmitSignal("MoveLeft", -PAN_AMOUNT);
			}
			else if (Input.GetKey(KeyCode.RightArrow))
			{
				EchoInputSignalManager.Instance.EmitSignal("MoveRight", PAN_AMOUNT);
			}

			// Pressing and releasing X brackets touch index 1, as a second finger would.
			if (Input.GetKeyDown(KeyCode.X))
			{
				EchoInputSignalManager.Instance.EmitSignal("InputBegan", 1);
			}
			if (Input.GetKeyUp(KeyCode.X))
			{
				EchoInputSignalManager.Instance.EmitSignal("InputEnded", 1);
			}
			if (Input.GetKeyUp(KeyCode.Z))
			{
				EchoInputSignalManager.Instance.EmitSignal("ShootTap");
			}
			if (Input.GetKeyDown(KeyCode.Space))
			{
				EchoInputSignalManager.Instance.EmitSignal("InputBegan", 0);
			}
			// Releasing Space or C acts as an upward swipe and ends touch 0. C and V send
			// InputEnded 0 even when no InputBegan came before.
			if (Input.GetKeyUp(KeyCode.C) || Input.GetKeyUp(KeyCode.Space))
			{
				EchoInputSignalManager.Instance.EmitSignal("kShootSwipeUp");
				EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
			}
			if (Input.GetKeyUp(KeyCode.V))
			{
				EchoInputSignalManager.Instance.EmitSignal("kShootSwipeDown");
				EchoInputSignalManager.Instance.EmitSignal("InputEnded", 0);
			}

			// Cull rects are checked after the keys, so they block only the mouse drag.
			if (InputInTouchCullRect()) return;

			if (Input.GetMouseButtonDown(0))
			{
				m_touchPosition = Input.mousePosition;
				m_touchDelta = Vector3.zero;
				m_totalTouchDelta = Vector3.zero;
			}
			else if (Input.GetMouseButton(0))
			{
				m_touchDelta = Input.mousePosition - m_touchPosition;
				// The delta is divided by Screen.dpi only, without the resolution divisor that
				// touch input uses.
				m_touchDelta /= Screen.dpi;
				m_touchPosition = Input.mousePosition;
				m_totalTouchDelta += m_touchDelta;
				// Mathf.Sign returns 1 for zero, so this test keeps a still mouse from sending
				// MoveRight 0.
				if (m_touchDelta.x != 0)
				{
					if (Mathf.Sign(m_touchDelta.x) == 1f)
					{
						EchoInputSignalManager.Instance.EmitSignal("MoveRight", m_touchDelta.x);
					}
					else
					{
						EchoInputSignalManager.Instance.EmitSignal("MoveLeft", m_touchDelta.x);
					}
				}
			}
		}

		public void AddCullArea(Rect area)
		{
			m_touchCullRects.Add(area);
		}

		bool InputInTouchCullRect()
		{
			// With the left button neither pressed nor held, the result is false. Otherwise the x
			// and y of mousePosition are tested against each rectangle.
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				var touchPosition = Input.mousePosition;
				for (int i = 0; i < m_touchCullRects.Count; i++)
				{
					if (m_touchCullRects[i].Contains(touchPosition))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
