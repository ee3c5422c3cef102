/*
 * Lists a button for each scene after the first three, in columns of ten; button i loads scene i +
 * 3.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    public GUIStyle style;
    
    void OnGUI()
    {
        GUILayout.BeginHorizontal(style);
        GUILayout.BeginVertical();

        // With 15 scenes this draws 12 buttons; i of 0 and 10 each start a new column.
        for (int i = 0; i < Application.levelCount - 3; i++)
        {
            if (i % 10 == 0)
            {
                GUILayout.EndVertical();
                GUILayout.BeginVertical();
            }

            if (GUILayout.Button(new GUIContent("Level " + (i + 1), "" + (i + 1)), GUILayout.Width(150)))
            {
                Application.LoadLevel(i + 3);
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }
}
