using UnityEngine;

/// <summary>
/// Rip-fire sparks effect shown under a store model whose driver has rip fire, tinted with the
/// driver's rip-fire colour.
/// </summary>
public class Ripfire : MonoBehaviour {

	public void SetColor (Color color) {
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>()) {
			particles.startColor = color;
		}
	}
}
