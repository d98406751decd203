/*
 * When OnClick runs, loads the scene named by sceneName, through the loading screen by default or
 * directly when useLoadingScreen is false.
 */
using UnityEngine;

[AddComponentMenu("UI/Load Scene")]
public class UILoadScene : MonoBehaviour
{
    public string sceneName;
    public bool useLoadingScreen = true;

    void OnClick()
    {
        // Does nothing while disabled or when sceneName is null or empty.
        if (enabled && !string.IsNullOrEmpty(sceneName))
        {
            if (useLoadingScreen)
            {
                LoadingScreen.Load(sceneName);
            }
            else
            {
                Application.LoadLevel( sceneName);
            }
        }
    }
}
