/*
 * Counts secondesAvantFin down each frame, shows it through ReadableTime, and deactivates the
 * parent object once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class TimerText : MonoBehaviour {

    public float secondesAvantFin;

    void Update () {
       
        secondesAvantFin -= Time.deltaTime;
        
        if(secondesAvantFin <= 0)
        {
            // The text is still updated this frame; once the parent is inactive, Update no longer
            // runs.
            this.gameObject.transform.parent.gameObject.SetActive(false);
        }

 
        GetComponent<Text>().text = ReadableTime.SecondesToReadableTime(secondesAvantFin);
    }


    
}
