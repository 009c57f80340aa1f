/*
 * Deactivates its GameObject at start when AndroidVersion reports SDK level 23 or higher.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenshotHideOnAndroid6 : MonoBehaviour
{
    void Start()
    {
        if (AndroidVersion.GetSDKLevel() >= 23)
        {
            gameObject.SetActive(false);
        }
    }
}
