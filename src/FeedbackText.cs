/*
 * A short-lived effect that shows a number as text and kills itself after about 1.05 seconds of
 * summed frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackText : Effect
{
	public Text numberValue;
	private float time;
	
	public void SetNumberValue(string value)
	{
		if(numberValue.text != null)
		{
			numberValue.text = value;
		}
	}
	
	protected override void OnInitialized()
	{
		base.OnInitialized();
		time = 0;
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();
		
		var timeExtension = 0.05f;
		if(time < 1 + timeExtension)
		{
			time += Time.deltaTime;
			// Kill runs once, on the frame the timer first passes 1.05; the outer check stops any
			// further counting.
			if(time > 1 + timeExtension)
			{
				Kill();
			}
		}
	}
}
