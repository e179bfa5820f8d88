using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Emits UI particles (RawImage children of this object) at particlesPerSecond. The owner sets up
/// each new particle in initializeParticle and styles it every frame in updateParticle, given the
/// share of its life gone (0..1); the emitter moves it and removes it at the end of its life.
/// </summary>
public class UIEmitter : MonoBehaviour
{
    public delegate void InitializeParticleDelegate(UIParticle particle);
    public delegate void UpdateParticleDelegate(UIParticle particle, float ratio);

    public InitializeParticleDelegate initializeParticle;
    public UpdateParticleDelegate updateParticle;
    public int particlesPerSecond = 10;

    private List<UIParticle> mParticles = new List<UIParticle>();
    private float mEmitTime;

    void Update()
    {
        Step(Time.deltaTime);
    }

    /// <summary>
    /// Runs `duration` seconds of emission in steps of `step`, so the area is already full when
    /// the first frame is drawn.
    /// </summary>
    public void PreWarm(float duration, float step)
    {
        for (float time = 0f; time < duration; time += step)
        {
            Step(step);
        }
    }

    private void Step(float dTime)
    {
        if (particlesPerSecond > 0)
        {
            mEmitTime += dTime;
            float interval = 1f / particlesPerSecond;
            while (mEmitTime >= interval)
            {
                mEmitTime -= interval;
                Emit();
            }
        }

        for (int i = mParticles.Count - 1; i >= 0; --i)
        {
            UIParticle particle = mParticles[i];
            particle.age += dTime;
            if (particle.age >= particle.lifetime)
            {
                mParticles.RemoveAt(i);
                Destroy(particle.rectTransform.gameObject);
                continue;
            }

            particle.rectTransform.anchoredPosition += particle.acceleration * dTime;
            if (updateParticle != null)
            {
                updateParticle(particle, particle.age / particle.lifetime);
            }
        }
    }

    private void Emit()
    {
        GameObject particleObject = new GameObject("Particle");
        particleObject.transform.SetParent(transform, false);

        UIParticle particle = new UIParticle();
        particle.rawImage = particleObject.AddComponent<RawImage>();
        particle.rectTransform = particleObject.GetComponent<RectTransform>();

        if (initializeParticle != null)
        {
            initializeParticle(particle);
        }
        mParticles.Add(particle);
    }
}
