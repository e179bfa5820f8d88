/*
 * Launcher data: id, name, prefab resource name, and unlock flags.
 */
using UnityEngine;

public class Launcher : MonoBehaviour
{
    public int Id;
    public string Name;
    public string Prefab;
    public bool Unlocked = false;
    public bool Timelocked = false;
}
