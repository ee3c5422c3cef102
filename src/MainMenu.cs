/*
 * Main menu with a Start button that opens scene 1 and the sound toggles, shown only once a
 * SoundManager exists.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public GUIStyle style;
    public GUISkin skin;
    
    private bool b = true;
    
    protected SoundManager sm;
    
    void OnGUI()
    {
        if (Application.isLoadingLevel)
            return;

        if (sm == null)
        {
            // Loads scene 2 additively and skips drawing this frame until a SoundManager object
            // appears.
            if (GameObject.Find("SoundManager") == null)
            {
                Application.LoadLevelAdditive(2);
                return;
            }

            sm = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        }

        GUILayout.BeginVertical(style);
        
        // The custom skin applies to the Start button only; null restores the default skin.
        GUI.skin = skin;
        if ( GUILayout.Button ("Start") )
        { 
            Application.LoadLevel(1);
        }
        GUI.skin = null;
        
        SoundManager.bSFX = GUILayout.Toggle(SoundManager.bSFX, "SFX");
        SoundManager.bMusic = GUILayout.Toggle(SoundManager.bMusic, "Music");

        GUILayout.EndVertical();
        
    }
}
