/*
 * Two text behaviours that unlock the Button on their parent. TimeConsumingChrono counts down the
 * gap between HistoireGoogleFU's TimeConsumingTimeStamp and the last server time. When there is no
 * countdown or it has run out, it blanks the text and makes the button interactable with a white
 * normal color. TimeConsumingFilleul shows a translated count-against-objective text and enables
 * the button once the count reaches the objective.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeConsumingChrono:MonoBehaviour{
	/// <summary>
	/// Null means not yet computed. It is set once both timestamps are positive and afterwards only
	/// decremented; a stamp of 1000 against a server time of 940 gives 60 seconds.
	/// </summary>
	public float? secondesAvantFin;

	void Update () {
		if(secondesAvantFin==null){
			Debug.Log(HistoireGoogleFU.GetInstance().TimeConsumingTimeStamp+" "+GetTimeStamp.GetInstance().GetLastServerTime());
			if(HistoireGoogleFU.GetInstance().TimeConsumingTimeStamp>0 &&
			GetTimeStamp.GetInstance().GetLastServerTime()>0
			){
				// A stamp already past the server time clamps to 0, so the button unlocks on the
				// next frame.
				secondesAvantFin = Mathf.Max(0,HistoireGoogleFU.GetInstance().TimeConsumingTimeStamp - GetTimeStamp.GetInstance().GetLastServerTime());
			}
		}	
		// Until both timestamps are known, the button is shown unlocked with no text.
		if(secondesAvantFin==null){
			this.gameObject.GetComponent<Text>().text = string.Empty;
            this.gameObject.transform.parent.GetComponent<Button>().interactable = true;
            ColorBlock cb = gameObject.transform.parent.GetComponent<Button>().colors;
            cb.normalColor = new Color(1f, 1f, 1f, 1);
            gameObject.transform.parent.GetComponent<Button>().colors = cb;
        } else {
            secondesAvantFin -= Time.deltaTime;
			if(secondesAvantFin<=0){
				this.gameObject.GetComponent<Text>().text = string.Empty;
                this.gameObject.transform.parent.GetComponent<Button>().interactable = true;
                ColorBlock cb = gameObject.transform.parent.GetComponent<Button>().colors;
                cb.normalColor = new Color(1f, 1f, 1f, 1);
                gameObject.transform.parent.GetComponent<Button>().colors = cb;
                return;
			}
			// Remaining seconds are formatted by ReadableTime every frame.
			this.gameObject.GetComponent<Text>().text = ReadableTime.SecondesToReadableTime(secondesAvantFin.Value);
		}
		
	}

}

public class TimeConsumingFilleul : MonoBehaviour {

    float timeElapse;

    void Update () {
        timeElapse += Time.deltaTime;
        if(timeElapse > 6f)
        {
            timeElapse = 0;
        }
        int nbFilleul = HistoireGoogleFU.GetInstance().TimeConsumingNbFilleul;
        int nbFilleulObjective = HistoireGoogleFU.GetInstance().TimeConsumingNbFilleulObjective;
        // This only ever enables the button; nothing here disables it.
        if ( nbFilleul>= nbFilleulObjective)
        {
            this.gameObject.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }
        string CompteurFilleul= i18n.GetInstance().getTranslation("TIME_CONSUMING_FILLEUL");
        // With {X}/{Y}, a count of 2 and an objective of 5, the text becomes "2/5".
        CompteurFilleul = CompteurFilleul.Replace("{X}", nbFilleul.ToString());
        CompteurFilleul = CompteurFilleul.Replace("{Y}", nbFilleulObjective.ToString());
        this.gameObject.GetComponent<Text>().text = CompteurFilleul;
    }

}
