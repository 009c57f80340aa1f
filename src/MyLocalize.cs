using UnityEngine;
using UnityEngine.UI;

public class MyLocalize : MonoBehaviour
{
    // Localization key
    public string key;
    public bool UpperCase;

    // Whether the start Localize() has already been called
    private bool mStarted = false;

    private i18n Translator;

    void Start()
    {
        Translator = i18n.GetInstance();

        mStarted = true;
        OnLocalize();
    }

    void OnLocalize()
    {
        // If no localization key has been specified, use the label's text as the key
        Text label = GetComponent<Text>();

        // With no key set, the label's current text becomes the key. It is stored, so later calls
        // reuse it.
        if (string.IsNullOrEmpty(key) && label != null)
        {
            key = label.text;
        }

        // If we still don't have a key, leave the value as blank
        string result = Translator.getTranslation(key);

        if (UpperCase)
        {
            result = result.ToUpper();
        }

        // The label is only overwritten when a key exists. That requires a Text component on this
        // object.
        if (!string.IsNullOrEmpty(key))
        { 
            label.text = result;
        }
    }
}
