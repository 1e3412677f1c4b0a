/*
 * Shows a number as a vertical column of digits, one per line, and moves the text to a stored
 * position chosen by the digit count.
 */
using UnityEngine;

public class MeterMarker : MonoBehaviour 
{
	public TextMesh m_textMesh;
	public Vector3[] m_position = new Vector3[7];

	/// <summary>
	/// Values of up to six characters show in full; longer ones keep only the first six, and the
	/// position index is clamped to 6, so m_position needs seven entries. For 42 the text is "42"
	/// with index 2, and the column shows 4 above 2. A minus sign counts as a character, so -5
	/// shows "-" above 5.
	/// </summary>
	public void SetMileMark(int _value)
	{
		string valueText = _value.ToString();
		int index = Mathf.Clamp( valueText.Length, 0, 6 );
		m_textMesh.transform.localPosition = m_position[index];
		switch( valueText.Length )
		{
			case 0:
				m_textMesh.text = string.Empty;
				break;

			case 1:
				m_textMesh.text = valueText;
				break;

			case 2:
				m_textMesh.text = string.Format( "{0}\n{1}",
				                                	valueText[0], valueText[1] );
				break;

			case 3:
				m_textMesh.text = string.Format( "{0}\n{1}\n{2}",
				                                	valueText[0], valueText[1], valueText[2] );
				break;

			case 4:
				m_textMesh.text = string.Format( "{0}\n{1}\n{2}\n{3}",
				                                	valueText[0], valueText[1], valueText[2], valueText[3] );
				break;

			case 5:
				m_textMesh.text = string.Format( "{0}\n{1}\n{2}\n{3}\n{4}",
				                                	valueText[0], valueText[1], valueText[2], valueText[3], valueText[4] );
				break;

			default:
				m_textMesh.text = string.Format( "{0}\n{1}\n{2}\n{3}\n{4}\n{5}",
				                                	valueText[0], valueText[1], valueText[2], valueText[3], valueText[4], valueText[5] );
				break;
		}
	}
}
