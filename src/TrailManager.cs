using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the trail of each battle blade: its last positions while it spins, sampled every step.
/// A blade that stops spinning loses its trail. Nothing draws the trails.
/// </summary>
public class TrailManager
{
    private const int k_MaxPoints = 20;

    private static TrailManager s_Instance;

    private List<Vector3> mLocalTrail = new List<Vector3>();
    private List<Vector3> mRemoteTrail = new List<Vector3>();

    public static TrailManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new TrailManager();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        mLocalTrail.Clear();
        mRemoteTrail.Clear();
    }

    public void Update(float dTime)
    {
        UpdateTrail(mLocalTrail, BladeManager.Instance.GetLocalBlade());
        UpdateTrail(mRemoteTrail, BladeManager.Instance.GetRemoteBlade());
    }

    public void UpdateRender()
    {
    }

    private static void UpdateTrail(List<Vector3> trail, BeyBlade blade)
    {
        if (blade == null || blade.GetState() != BeyBlade.BeyBladeState.ACTIVE)
        {
            trail.Clear();
            return;
        }

        trail.Add(blade.MoveComponent.Position);
        if (trail.Count > k_MaxPoints)
        {
            trail.RemoveAt(0);
        }
    }
}
