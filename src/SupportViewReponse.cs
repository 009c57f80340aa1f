/*
 * A FAQ row button that opens the Support answer for the index it received when created.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;

public class SupportViewReponse : MonoBehaviour
{
	public int repId;
    public void OnClick()
	{
		Support.GetInstance().OpenReponse(repId);
	}
}
