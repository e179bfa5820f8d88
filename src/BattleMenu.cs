/*
 * Base class for battle menus: Init, Open, Close and Kill are virtual no-ops that subclasses
 * override as needed.
 */
using UnityEngine;

public class BattleMenu : MonoBehaviour {
    public virtual void Init()
    {
    }

    public virtual void Open()
    {
    }

    public virtual void Close()
    {
    }

    public virtual void Kill()
    {
    }
}
