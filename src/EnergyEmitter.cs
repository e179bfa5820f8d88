/*
 * Creates one UI particle emitter per enabled side on this object, both sharing one fade rule, and
 * pre-warms them so particles are already on screen at start. Particles spawn at random heights
 * within the rect and accelerate left or right.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyEmitter : MonoBehaviour
{
	public Texture particleSprite;
	public int particlesPerSecond = 10;
	public float particleLifetime = 1.75f;
	public float particleAcceleration = 200;
	public float particleMinSize = 10;
	public float particleMaxSize = 25;

	public bool EnableLeft = true;
	public bool EnableRight = true;

	UIEmitter leftEmitter;
	UIEmitter rightEmitter;
	RectTransform rectTransform;

	void Start()
	{
		rectTransform = GetComponent<RectTransform>();

		if (EnableLeft)
		{
			leftEmitter = gameObject.AddComponent<UIEmitter>();

			leftEmitter.initializeParticle = InitializeLeftParticle;
			leftEmitter.updateParticle = UpdateParticle;
			leftEmitter.particlesPerSecond = particlesPerSecond;
		}

		if (EnableRight)
		{
			rightEmitter = gameObject.AddComponent<UIEmitter>();

			rightEmitter.initializeParticle = InitializeRightParticle;
			rightEmitter.updateParticle = UpdateParticle;
			rightEmitter.particlesPerSecond = particlesPerSecond;
		}

		// Runs after the emitters exist, since WarmUp skips any side that is still null.
		WarmUp();
	}

	void OnAwake()
	{
		WarmUp();
	}

	void WarmUp()
	{
		if (leftEmitter != null)
		{
			// Pre-warms over one particle lifetime using a step of 1/15.
			leftEmitter.PreWarm(particleLifetime, (1f / 15f));
		}

		if (rightEmitter != null)
		{
			rightEmitter.PreWarm(particleLifetime, (1f / 15f));
		}
	}

	void UpdateParticle(UIParticle particle, float ratio)
	{
		float alpha;

		// Fades in until startTime, stays opaque, then fades out over the last quarter of life.
		// For example, with startTime 0.2, ratio 0.1 gives alpha 0.5 and ratio 0.875 gives 1 − 0.5
		// = 0.5.
		if (ratio < particle.startTime)
		{
			alpha = ratio / particle.startTime;
		}
		else
		{
			alpha = 1f - Mathf.Clamp01((ratio - 0.75f) / 0.25f);
		}

		particle.rawImage.color = new Color(1, 1, 1, alpha);
	}

	void InitializeParticle(UIParticle particle)
	{
		float dis = Random.value;
		// The same random value sets both the distance from centre and the size: dis 0 spawns at
		// the centre at max size, dis 1 spawns at the edge at min size.
		float yPos = dis * rectTransform.sizeDelta.y / 2f;

		if (Random.value > 0.5f)
		{
			yPos *= -1f;
		}

		particle.lifetime = particleLifetime;
		particle.rawImage.texture = particleSprite;
		particle.rectTransform.sizeDelta = Vector2.Lerp(new Vector2(particleMinSize, particleMinSize), new Vector2(particleMaxSize, particleMaxSize), (1f - dis));
		particle.rectTransform.anchoredPosition = new Vector2(0, yPos);
	}

	void InitializeLeftParticle(UIParticle particle)
	{
		InitializeParticle(particle);
		// The leftward acceleration is picked at random between particleAcceleration and 300.
		particle.acceleration = Vector2.Lerp(new Vector2(-particleAcceleration, 0), new Vector2(-300, 0), Random.value);
	}

	void InitializeRightParticle(UIParticle particle)
	{
		InitializeParticle(particle);
		particle.acceleration = Vector2.Lerp(new Vector2(particleAcceleration, 0), new Vector2(300, 0), Random.value);
	}

}
