/*
 * Button script that passes its histoireFile string to an assigned callback on click.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChangeHistoireBtn : MonoBehaviour
{
	public string histoireFile = string.Empty;
	public delegate void CallbackEventHandler(string t);
	public CallbackEventHandler callback;


	public void OnClick()
	{
		callback(histoireFile);
	}
}
