/*
 * Counts down while the target rests on any object tagged "Platform", showing progress on the
 * progress bar, and on completion records the level's score and loads the next scene.
 */
using UnityEngine;
using System.Collections;

public class Target : MonoBehaviour
{
    protected ProgressBar progressBar;
    protected bool bCounting = false;
    protected float countDown = 1.0f;
    /// <summary>
    /// Platforms currently touching; counting stops only when the last one leaves.
    /// </summary>
    protected ArrayList platforms = new ArrayList();

    void FixedUpdate()
    {
        if (Application.isLoadingLevel)
            return;

        if (progressBar == null)
        {
            progressBar = GameObject.Find ("ProgressBar").GetComponent<ProgressBar>();
        }
   
        if (bCounting)
        {
            // At 0.005 per fixed step, a countdown from 1.0 drops below zero after about 200
            // steps.
            countDown -= 0.005f;
            if (countDown < 0)
            {
                countDown = 0;
                bCounting = false;
                int level = Application.loadedLevel + 1;
                // After the last scene, play returns to scene 0.
                if (level == Application.levelCount)
                {
                    level = 0;
                }

                GameManager gm = GameObject.Find ("Managers").GetComponent<GameManager>();
                // Update scores only when hitting the objective for the first time
                if(ScoreManager.SCORE[gm.GetLevel ()] == -1)
                {
                    ScoreManager.SCORE[gm.GetLevel ()] = ScoreManager.REMAINING_SCORE[gm.GetLevel ()];
                    ScoreManager.UpdateTotalScore();
                }

                // Zeroes the remaining score before the next scene loads.
                ScoreManager.REMAINING_SCORE[gm.GetLevel ()] = 0;
                
                progressBar.Hide();
                Application.LoadLevel(level);
            }
        }
        else if (countDown > 0)
        {
            countDown = 1.0f;
        }

        // A countdown of 0.25 fills the bar to 0.75.
        progressBar.SetValue(1 - countDown);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Platform")
        {
            bCounting = true;
            progressBar.Show();
            // The start sound plays only for the first platform touched.
            if(platforms.Count == 0)
            {
                SoundManager.PlaySound(SoundState.StartCounting);
            }
            platforms.Add(collision.gameObject);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.tag == "Platform")
        {
            platforms.Remove(collision.gameObject);
            
            if(platforms.Count == 0)
            {
                bCounting = false;
                progressBar.Hide();
            }
        }
    }
}
