/*
 * Links the game to the Kongregate browser API: Start asks the page to initialise it, the page
 * calls back with the user's details, and Submit sends a stat only after that callback has
 * arrived.
 */
using UnityEngine;

public class KongregateAPI : MonoBehaviour
{
    public bool IsKongregate = false;
    public int UserId;
    public string UserName = "Guest";
    public string GameAuthToken = string.Empty;
    
    /// <summary>
    /// Expects id|name|token; info[0] must parse as an integer.
    /// </summary>
    private void OnKongregateAPILoaded(string pUserInfoString)
    {
        IsKongregate = true;
        string[] info = pUserInfoString.Split('|');
        UserId = int.Parse(info[0]);
        UserName = info[1];
        GameAuthToken = info[2];
    }
    
    public bool Submit(string stats, int value)
    {
        if (IsKongregate)
        {
            // Only calls into the page once the callback has run.
            Application.ExternalCall("kongregate.stats.submit", stats, value);
        }
        return IsKongregate;
    }
    
    void Awake()
    {
        // Kept across scene loads so ScoreManager can find it by name in any level.
        DontDestroyOnLoad(gameObject);
    }
    
    void Start()
    {
        // Runs only if the page defines kongregateUnitySupport, passing this object's name and
        // callback method for the reply.
        Application.ExternalEval(
            "if(typeof(kongregateUnitySupport) != 'undefined'){" +
                "kongregateUnitySupport.initAPI('" + "KongregateAPI" + "', '" + "OnKongregateAPILoaded" + "');" +
            "}"
        );
    }
}
