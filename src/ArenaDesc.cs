using UnityEngine;

/// <summary>
/// One arena as data: its id, name, thumbnail, colour, whether every player owns it from the
/// start, and where the intro camera orbits it. A data asset loaded from Resources/Arenas.
/// </summary>
public class ArenaDesc : MonoBehaviour
{
    public int Id;
    public string ArenaName;
    public string Thumbnail;
    public Color UIColor = Color.white;
    public bool Unlocked;
    public Vector3 ArenaOrbitPosition;
}
