using UnityEngine;

/// <summary>
/// The trophy scene behind the tournament and WBBA results. Each use makes a new copy from its
/// prefab; Close removes that copy.
/// </summary>
public class TournamentResultsScene : MonoBehaviour
{
    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
