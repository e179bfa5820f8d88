using UnityEngine;

/// <summary>
/// Second hand of a countdown clock icon: each Tick turns it one second (6 degrees) clockwise.
/// </summary>
public class ClockHand : MonoBehaviour {

	public const float DEGREES_PER_TICK = 6f;

	public void Tick () {
		transform.Rotate(0f, 0f, -DEGREES_PER_TICK);
	}
}
