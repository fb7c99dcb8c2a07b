/*
 * Draws a smoothed frame time and frames-per-second readout near the bottom of the screen, only
 * while SharedData.showFPS is set.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	protected float	pDeltaTime;

	// Update is called once per frame
	void Update () 
	{
		// Each frame moves the average 10% of the way toward the latest delta, so the readout
		// settles over many frames instead of jittering.
		pDeltaTime += (Time.deltaTime - pDeltaTime) * 0.1f;
	}

	void OnGUI()
	{
		if (!SharedData.showFPS)
			return;
		
		int w = Screen.width;
		int h = Screen.height;
		GUIStyle st = new GUIStyle();
		Rect r = new Rect (0, h - h/5, w, h * 2 / 100);
		st.alignment = TextAnchor.UpperRight;
		st.fontSize = h * 2/100;
		st.normal.textColor = new Color(0.0f, 0.0f, 0.5f, 1.0f);
		float msec = pDeltaTime * 1000.0f;
		float fps = 1.0f / pDeltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(r, text, st);
	}
}
