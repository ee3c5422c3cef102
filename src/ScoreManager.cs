/*
 * Keeps per-level scores in static arrays of 20 entries indexed by the level number from
 * GameManager.GetLevel.
 */
using UnityEngine;

public class ScoreManager
{
    public static int[] REMAINING_SCORE = new int[]{
        400, 400, 400, 400, 400, 400, 400, 400, 400, 400,
        400, 400, 400, 400, 400, 400, 400, 400, 400, 400
    };
    /// <summary>
    /// -1 marks a level not yet finished.
    /// </summary>
    public static int[] SCORE = new int[]{
        -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
        -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
    };
    public static int TOTAL_SCORE = 0;

    /// <summary>
    /// Sums every finished level's score, skipping -1 entries, and submits the total through the
    /// KongregateAPI object.
    /// </summary>
    public static void UpdateTotalScore()
    {
        TOTAL_SCORE = 0;
        for (int i = 0; i < SCORE.Length; i++)
        {
            if (SCORE[i] != -1)
            {
                TOTAL_SCORE += SCORE[i];
            }
        }
        
        KongregateAPI kongregateAPI = GameObject.Find("KongregateAPI").GetComponent<KongregateAPI>();
        kongregateAPI.Submit("Total Score", TOTAL_SCORE);
    }
}
