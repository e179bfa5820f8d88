/*
 * Picks a random score on Start and raises Done once, three seconds later.
 */
using UnityEngine;

public class PlaceholderMinigame : Minigame
{
    public override float GetScore()
    {
        return score;
    }
  
    private float timer;
    private float score;

    void Start()
    {
        timer = 0;
        // Range(0, 10) gives 0 to 9, so the four scores come with odds of 1, 3, 4 and 2 in ten.
        switch (Random.Range(0, 10))
        {
            case 0:
                score = 0.25f;
                break;
            case 1:
            case 2:
            case 3:
                score = 0.5f;
                break;
            case 4:
            case 5:
            case 6:
            case 7:
                score = 0.75f;
                break;
            case 8:
            case 9:
                score = 1;
                break;
        }
    }

    void Update()
    {
        // Fires only on the frame where the timer crosses 3 s, for example 2.98 plus 0.03.
        if (timer < 3 && timer + Time.deltaTime > 3)
        {
            FireDone();
        }
        timer += Time.deltaTime;
    }
}
