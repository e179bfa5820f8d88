// Stands in for the Unity engine's UI Outline effect (UnityEngine.UI): it keeps its colour and draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Draws an outline of effectColor around a graphic.</summary>
    public class Outline : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }
}
