/*
 * Destroys its own GameObject once its child particle systems have died out and its child
 * animators have finished. Start caches the child components. Stop halts emission, stops animator
 * playback and hides meshes, and Update then destroys the object when everything has played out.
 * An object with no particle systems is destroyed only through Stop, and then at once.
 */
using UnityEngine;

public class SelfTerminating : MonoBehaviour
{
    private bool _initialized;
    private bool _destroyed;
    private ParticleSystem[] _particleSystems;
    private MeshRenderer[] _meshRenderers;
    private Animator[] _animators;

    void Start()
    {
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _meshRenderers = GetComponentsInChildren<MeshRenderer>();
        _animators = GetComponentsInChildren<Animator>();
        _initialized = true;
    }

    public void Stop()
    {
        // Before Start has run, or with no particle systems to wait for, nothing is left to
        // finish, so the object is destroyed at once, and only on the first such call.
        if (!_initialized || _particleSystems.Length == 0)
        {
            if (!_destroyed)
            {
                _destroyed = true;
                GameObject.Destroy(gameObject);
            }
            return;
        }

        if (_destroyed)
        {
            return;
        }

        for (int i = 0; i < _particleSystems.Length; ++i)
        {
            if (_particleSystems[i] != null)
            {
                // Stopping lets particles already emitted live out their lifetime; Update destroys
                // the object after the last one dies.
                _particleSystems[i].Stop();
            }
        }

        for (int i = 0; i < _animators.Length; ++i)
        {
            if (_animators[i] != null)
            {
                _animators[i].StopPlayback();
            }
        }

        for (int i = 0; i < _meshRenderers.Length; ++i)
        {
            if (_meshRenderers[i] != null)
            {
                _meshRenderers[i].enabled = false;
            }
        }
    }

    void Update()
    {
        if (_particleSystems.Length == 0)
        {
            return;
        }

        for (int i = 0; i < _particleSystems.Length; ++i)
        {
            if (_particleSystems[i] != null)
            {
                if (_particleSystems[i].IsAlive())
                {
                    return;
                }
            }
        }

        for (int i = 0; i < _animators.Length; ++i)
        {
            Animator animator = _animators[i];
            // An animator short of normalizedTime 1 on layer 0, or mid-transition, keeps the
            // object for another frame; 0.8 waits, while 1.0 with no transition lets destruction
            // go ahead.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
                animator.IsInTransition(0))
            {
                return;
            }
        }

        _destroyed = true;
        GameObject.Destroy(gameObject);
    }
}
