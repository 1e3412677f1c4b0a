// Attach this to an empty GameObject
// It will show FPS and ms values at the top of the screen
namespace Echo
{
	using UnityEngine;

	public class FPSDisplay : MonoBehaviour
	{
	    const int framesToAverage = 30;
	 
	    /// <summary>
	    /// Ring of the last 30 frame times; m_average is recomputed only when the ring fills, so
	    /// the shown value changes once every 30 frames.
	    /// </summary>
	    private float[] m_bins = new float[framesToAverage];
	    private int       m_binIndex;
	    private float     m_average;

		private float minFPS = 60;
	 
	    void Update()
	    {
	        // Stores into the current slot then advances; the reset below keeps the index within 0
	        // to 29.
	        m_bins[m_binIndex++] = Time.deltaTime;
	 
	        if (m_binIndex == framesToAverage)
	        {
	            m_average = 0;
	 
	            for (int i = 0; i < framesToAverage; ++i)
	                m_average += m_bins[i];
	 
	            m_average /= framesToAverage;
	            m_binIndex = 0;
	        }
	    }
	 
	    void OnGUI()
	    {
			// Nothing is drawn while timeScale is 0.
			if (Time.timeScale > 0)
	        {
	            int width = Screen.width, height = Screen.height;
	            GUIStyle style = new GUIStyle();
	 
				// Label strip and font size are both 2% of screen height, e.g. 21 pixels on a
				// 1080-pixel-high screen.
				Rect rect = new Rect(0, 0, width, height * 2 / 100);
				style.alignment = TextAnchor.UpperCenter;
				style.fontSize = height * 2 / 100;

				float ms = m_average * 1000.0f;
				float fps = 1.0f / m_average;

				// Red below 40 fps, yellow from 40 up to 50, green otherwise.
				if(fps < 40)
				{
					style.normal.textColor = new Color (1.0f, 0.0f, 0.0f, 1.0f);
				}
				else if(fps < 50)
				{
					style.normal.textColor = new Color (1.0f, 1.0f, 0.0f, 1.0f);
				}
				else
				{
		            style.normal.textColor = new Color (0.0f, 1.0f, 0.0f, 1.0f);
				}

				// minFPS starts at 60 and can only fall from there.
				minFPS = Mathf.Min(fps, minFPS);
				string text = string.Format("{0:0.0} ms ({1:0.} fps) ({2:0.} min fps) {3} {4} {5}", ms, fps, minFPS, Application.targetFrameRate, Screen.currentResolution.ToString(), EchoServiceLocator.singleton.PerformanceManager.CurrentDPL.ToString() );
	            GUI.Label(rect, text, style);
	        }
	    }
	}
}
