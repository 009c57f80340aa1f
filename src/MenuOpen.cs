/*
 * Opens and closes a sliding menu from a button and closes it by itself after secBeforeClose
 * seconds. Open and Close each flip the background image and play the menu tween toggle, so they
 * must alternate; AlreadyOpen tracks which one is due, and Toggle picks it. While the menu is
 * open, Close is registered with BackButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOpen : MonoBehaviour {

    bool AlreadyOpen = false;

    public GameObject Menu;

    public GameObject NavigationNextOpen;
    public GameObject NavigationNextClose;

    public float elapseTime;

    public float secBeforeClose = 4;

    public void Open()
    {
        elapseTime = 0;
        BackButton.GetInstance().Register(Close);
        GetComponent<SwitchBackgroundImage>().Toggle();
        Menu.GetComponent<TweenUIPosition>().PlayToggle();
        AlreadyOpen = true;
        // Navigation is a struct, so the edited copy has to be assigned back to the Button to take
        // effect.
        Navigation navigation = GetComponent<Button>().navigation;
        navigation.selectOnDown = NavigationNextOpen.GetComponent<Button>();
        GetComponent<Button>().navigation = navigation;
    }

    public void Close()
    {
        BackButton.GetInstance().Unregister(Close);
        GetComponent<SwitchBackgroundImage>().Toggle();
        Menu.GetComponent<TweenUIPosition>().PlayToggle();
        AlreadyOpen = false;
        Navigation navigation = GetComponent<Button>().navigation;
        navigation.selectOnDown = NavigationNextClose.GetComponent<Button>();
        GetComponent<Button>().navigation = navigation;
    }

    public void Toggle()
    {
        if(AlreadyOpen)
            Close();
        else
            Open();
    }

    void Update()
    {
        if(AlreadyOpen)
        {
            elapseTime += Time.deltaTime;
            // With the default of 4, the menu closes on the first frame after more than 4 seconds
            // open, and the timer restarts at the next Open.
            if (elapseTime > secBeforeClose)
            {
                elapseTime = 0;
                Close();
            }
        }
    }
}
