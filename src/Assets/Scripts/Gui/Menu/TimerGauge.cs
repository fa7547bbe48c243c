/*
 * Fills a segmented timer gauge. Init collects the children named group1/time_00, time_01 and so
 * on, and hides them. SetTime sets the target fraction, and Update raises the shown fraction by
 * 0.01 per frame toward it, showing that share of segments. If the target falls below the shown
 * value, the fill restarts from zero.
 */
using UnityEngine;

public class TimerGauge : MonoBehaviour
{
	private GameObject[] m_GaugeParts;

	private	int		m_Total;
	private int		m_Index;

	private float	m_Per;
	private float	m_PerNow;

	public void Init()
	{
		Transform obj = null;
		Transform tmp = null;
		
		m_Total = 0;
		m_Index = 0;
		m_Per = 0f;
		m_PerNow = 0f;
		
		obj = transform.FindChild("group1");
		if ( obj == null ) {
			return;
		}
		
		m_Total = obj.GetChildCount();
		if ( m_Total <= 0 ) {
			return;
		}
		
		if (m_GaugeParts == null) {
			m_GaugeParts = new GameObject[m_Total];
		}
		
		for ( int i=0; i<m_Total; i++ ) {
			tmp = transform.FindChild("group1/time_" + string.Format("{0:D2}",i));
			if ( tmp != null ) {
				m_GaugeParts[i] = tmp.gameObject;
			}
			
			if ( m_GaugeParts[i] != null ) {
				m_GaugeParts[i].SetActive(false);
			}
		}
	}
	
	public void SetTime(float time)
	{
		if ( time > 0f ) {
			// Non-positive times are ignored and the previous target is kept.
			m_Per = time / 1f;
		}
		
		if ( m_Per < m_PerNow ) {
			m_PerNow = 0f;
		}
	}
	
	private	void	Update()
	{
		if ( m_Per > m_PerNow ) {
			m_PerNow += 0.01f;
		}
		
		if ( m_Per <= m_PerNow ) {
			m_PerNow = m_Per;
		}
		
		// For example, 20 parts at 0.37 give index 7, so parts 0 to 6 are shown. Any fraction
		// above zero shows at least one part, and a fraction below 1 never shows every part.
		m_Index = (int)( m_PerNow * m_Total );
		
		if ( m_Index >= m_Total && m_PerNow < 1.0f ) {
			m_Index = (m_Total-1);
		}
		
		if (m_Index <= 0 && m_PerNow > 0.0f) {
			m_Index = 1;
		}
		
		for ( int i=0; i<m_Total; i++ ) 
		{
			if ( m_Index <= i ) 
			{
				if ( m_GaugeParts[i].activeSelf == true ) {
					m_GaugeParts[i].SetActive(false);
				}
			} else {
				if ( m_GaugeParts[i].activeSelf == false ) {
					m_GaugeParts[i].SetActive(true);
				}
			}
		}
	}
}
