using UnityEngine;
using VelvaLia;


/// <summary>
/// Pushes the tint to the global shader property, both in play mode and while editing.
/// </summary>
[ExecuteInEditMode]
public class LevelTintControl : MonoBehaviour
{

    public Color LevelTintColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    // Use this for initialization
    void Start()
    {
        Shader.SetGlobalColor("GlobalLevelTint", LevelTintColor);
    }

    // Update is called once per frame
    void Update()
    {
        // In play mode it is set once in Start, so changing it at runtime has no effect.
        if (Application.isPlaying == false)
        {
            Shader.SetGlobalColor("GlobalLevelTint", LevelTintColor);
        }
    }
}   //  LevelTintControl

//  End of file.
