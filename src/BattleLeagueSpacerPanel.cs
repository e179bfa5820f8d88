/*
 * Shows a labelled divider row; its Fuse delay staggers its entry, and a delay of 0 removes its
 * animation components so it appears at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLeagueSpacerPanel : MonoBehaviour
{
    [SerializeField] private Text _text;
    public void Load(string text, float delay)
    {
        Fuse anim = GetComponent<Fuse>();
        anim.delay = delay;
        anim.Reset();

        if (delay == 0)
        {
            Destroy(GetComponentInChildren<AnimateAlpha>());
            Destroy(GetComponentInChildren<AnimateAnchoredPosition>());
        }
        _text.text = text;
    }
}
