/*
 * Wraps a battle menu loaded from Resources. Init instantiates the prefab at PrefabPath under this
 * object, once, and initializes it; Open forwards to it. Close closes and destroys it, so Init
 * must run again before the next Open shows anything.
 */
using UnityEngine;

public class BattleMenuReference : BattleMenu {
    public string PrefabPath;

    private BattleMenu _instance;

    public override void Init()
    {
        if ( _instance == null )
        {
            BattleMenu prefab = Resources.Load<BattleMenu>(PrefabPath);
            _instance = Instantiate(prefab);
            // Passing false keeps the prefab's local layout rather than its world position.
            _instance.transform.SetParent(transform, false);
            _instance.Init();
        }
    }

    public override void Open()
    {
        if ( _instance )
        {
            _instance.Open();
        }
    }

    public override void Close()
    {
        if ( _instance )
        {
            _instance.Close();
            Destroy(_instance.gameObject);
            _instance = null;
        }
    }
}
