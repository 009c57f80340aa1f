/*
 * A mute button that stores its state under sound_mute (1 muted, 0 not), applies it by pausing the
 * global AudioListener, and swaps the button sprite.
 */
using UnityEngine;

public class SoundMute : MonoBehaviour
{
    public bool bmute = false;
    public Sprite sound_off;
    public Sprite sound_on;

    void Start()
    {
        int flag = MyPlayerPrefs.GetInt("sound_mute", 0);

        // Any stored value other than 1 counts as unmuted.
        bmute = flag == 1;
        SoundCheck();
    }

    void Update()
    {


    }

    public void ToggleSound()
    {
        int flag = 0;
        bmute = !bmute;
        if (bmute == true)
        {
            flag = 1;
        }
        MyPlayerPrefs.SetInt("sound_mute", flag);
        SoundCheck();
    }

    void SoundCheck()
    {
        if (bmute == true)
        {
            AudioListener.pause = true;
            gameObject.GetComponent<UnityEngine.UI.Image>().sprite = sound_off;
            
        }
        else
        {
            AudioListener.pause = false;
            gameObject.GetComponent<UnityEngine.UI.Image>().sprite = sound_on;
        }
    }

    /// <summary>
    /// Audio is always paused while the app is paused; on resume SoundCheck reapplies bmute, so a
    /// muted game stays muted.
    /// </summary>
    void OnApplicationPause(bool Pause)
    {
        if (Pause == false)
        {
            SoundCheck();
        }
        else
        {
            AudioListener.pause = true;
        }
    }
}
