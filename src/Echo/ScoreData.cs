/*
 * Holds the points and experience an object awards when destroyed; points are scaled by an
 * adjustment that accepts only positive values, so zero or negative settings keep the last one.
 */
namespace Echo {
using UnityEngine;

public class ScoreData : MonoBehaviour
{
	[SerializeField]
	[Header("On Destory")]
	private int m_onDestoryPoints;
	public int OnDestroyPointsNonAdjusted { get { return m_onDestoryPoints; } }

    /// <summary>
    /// Truncates toward zero: 7 points at 1.5 give 10.
    /// </summary>
    public int OnDestroyPoints { get { return (int) (m_onDestoryPoints * adjustment); } }

	[SerializeField]
	private int m_onDestoryExp;
	public int OnDestroyExp { get { return m_onDestoryExp; } }

	private float adjustment = 1f;
	public float SetAdjustment 
    { 
        set 
        {
            if (value > 0f) 
            {
                adjustment = value; 
            }
        } 
    }
}
}
