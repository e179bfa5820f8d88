/*
 * Shows and hides its game object as a battle menu, and on confirm raises OnArenaSelect with the
 * description of the arena thumbnail now chosen in ArenaSelect.
 */
using UnityEngine;

public class ArenaSelectMenu : BattleMenu {
    public ArenaSelectController ArenaSelect;

    public event System.Action<ArenaDesc> OnArenaSelect;

    public override void Init() {
        ArenaSelect.Init();
    }
    
    public override void Open() {
        gameObject.SetActive(true);
    }

    public override void Close() {
        gameObject.SetActive(false);
    }

    public override void Kill() {
    }

    public void OnConfirmClick() {
        // With no subscribers the confirm click does nothing.
        if ( OnArenaSelect != null )
        {
            OnArenaSelect(ArenaSelect.CurrArenaThumb.Description);
        }
    }
}
