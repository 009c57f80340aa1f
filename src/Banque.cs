using UnityEngine;

/// <summary>
/// Achats in-app par le magasin ; un achat paye est annonce par Messenger (PURCHASE_COMPLETE, sku).
/// </summary>
public class Banque
{
	public static string PURCHASE_COMPLETE = "PURCHASE_COMPLETE";

	public static void purchase(string sku)
	{
		Debug.Log("Banque: achat demande " + sku);
		Billing.Store.Purchase(sku, (string produit, bool paye) =>
		{
			if (paye)
			{
				Messenger.Broadcast<string>(PURCHASE_COMPLETE, produit);
			}
			else
			{
				Debug.Log("Banque: " + produit + " n'a pas ete paye");
			}
		});
	}
}
