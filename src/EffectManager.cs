using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays effects: makes a copy of the effect prefab under a parent, starts it, updates it every
/// frame and removes it once it is killed or no longer alive.
/// </summary>
public class EffectManager
{
    private static EffectManager s_Instance;

    private List<Effect> mEffects = new List<Effect>();
    private List<System.Action<Effect>> mDoneActions = new List<System.Action<Effect>>();

    public static EffectManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new EffectManager();
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Plays a copy of the effect at a local position and rotation under the parent. onDone runs
    /// when it ends.
    /// </summary>
    public Effect PlayEffect(Effect prefab, Vector3 position, Quaternion rotation, Transform parent, System.Action<Effect> onDone)
    {
        Effect effect = Object.Instantiate(prefab);
        effect.transform.SetParent(parent, false);
        effect.transform.localPosition = position;
        effect.transform.localRotation = rotation;
        effect.gameObject.SetActive(true);
        effect.Initialize();

        mEffects.Add(effect);
        mDoneActions.Add(onDone);
        return effect;
    }

    public void Update()
    {
        for (int i = mEffects.Count - 1; i >= 0; --i)
        {
            Effect effect = mEffects[i];
            // An effect whose object was destroyed with its parent is simply dropped.
            if (effect == null)
            {
                RemoveAt(i);
                continue;
            }

            if (effect.IsKilled() || !effect.IsAlive())
            {
                System.Action<Effect> onDone = mDoneActions[i];
                RemoveAt(i);
                effect.KillEffect();
                Object.Destroy(effect.gameObject);
                if (onDone != null)
                {
                    onDone(effect);
                }
                continue;
            }

            effect.UpdateEffect();
        }
    }

    private void RemoveAt(int index)
    {
        mEffects.RemoveAt(index);
        mDoneActions.RemoveAt(index);
    }
}
