/*
 * One kill-counter marker: init shows the glow and a zero-scaled X; Kill hides the glow and grows
 * the X to full size over 0.2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyKillNode : MonoBehaviour
{
	public Transform m_glow;
	public Transform m_x;

	public void InitEnemyNode()
	{
		gameObject.SetActive(true);
		m_glow.gameObject.SetActive(true);
		m_x.gameObject.SetActive(true);
		m_x.localScale = Vector3.zero;
	}

	public void Kill()
	{
		m_glow.gameObject.SetActive(false);
		m_x.gameObject.SetActive(true);
		m_x.DOScale( 1, .2f ).SetEase( Ease.OutBack );
	}
}
