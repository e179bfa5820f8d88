/*
 * Spins the object about Z at speed × 45 degrees per second; the default of 5 gives 225.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SpinningSprite : MonoBehaviour
{
	[SerializeField] private float speed = 5f;
	
	private void Update()
	{
		gameObject.transform.localEulerAngles = new Vector3(0, 0, gameObject.transform.localEulerAngles.z + speed * Time.deltaTime * 45);
	}
}
