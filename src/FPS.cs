/*
 * Shows a smoothed frame time and frame rate in a UI text every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
	[SerializeField]
	private Text line;
	
	float deltaTime = 0.0f;

	void Update()
	{
		// Moving average weighting each new unscaled frame 10%, e.g. 0.020 average and 0.030 frame
		// give 0.021.
		this.deltaTime += (Time.unscaledDeltaTime - this.deltaTime) * 0.1f;
		float ms = this.deltaTime * 1000.0f;
		float fps = 1.0f / this.deltaTime;		
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
		line.text = text;
	}
}
