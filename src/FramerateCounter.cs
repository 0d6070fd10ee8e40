/*
 * Averages frames over windows longer than two seconds and draws the result at the top of the
 * screen.
 */
using UnityEngine;

public class FramerateCounter : MonoBehaviour 
{
	private int frames;
	private float fps;
	private float updateInterval =2.0f; 
	private float lastInterval = -1;
	
	void Start()
	{
		lastInterval = Time.time;
	}
	void OnGUI()
	{
		if(fps != 0f) {
			GUI.color = new Color(0f,0f,0f,1f);
			GUI.Label(new Rect(Screen.width * 0.5f, 0, Screen.width * 0.1f, Screen.height * 0.05f), Mathf.Floor(fps).ToString()+" fps");
		}
	}
	void Update()
	{
		++frames;
		float timeNow = Time.time;
		float interval = timeNow - lastInterval;
		if (interval > updateInterval)
		{
			// 120 frames over 2.01 seconds gives 59.7, shown as 59 fps. Nothing is drawn before
			// the first window ends.
			fps = frames / interval;
			frames = 0;
			lastInterval = timeNow;
		}
	}
}
