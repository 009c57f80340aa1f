/*
 * Static front for stored preferences: each get or set goes to ObscuredPrefs when cryptageActif is
 * true and to PlayerPrefs otherwise. Every access also records "key|type" in KeyList and rewrites
 * the whole list, comma-joined, to the plain PlayerPrefs key "keylist", which LoadKeys reads back.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

 
public class MyPlayerPrefs 
{
	public static bool cryptageActif = false;
	public static HashSet<string> KeyList = new HashSet<string>();
	public static HashSet<string> ServerKeyList = new HashSet<string>();

	void Start()
	{
	    cryptageActif = true;
	}

	public static void LoadKeys()
	{
		// An empty stored list splits into one empty entry, which is added to the set as well.
		string[] keyEntries = PlayerPrefs.GetString ("keylist", string.Empty).Split(","[0]);
		
		foreach(string k in keyEntries)
		{
			KeyList.Add(k);
		}
	}
	
	public static void DeleteKey(string key, string type)
	{
		// type must match the one used when the key was recorded, or the entry stays in the list.
		KeyList.Remove (key + "|" +type);
		string[] lis = new string[KeyList.Count];
		KeyList.CopyTo (lis);
		PlayerPrefs.SetString ("keylist", string.Join (",", lis));

		if(cryptageActif)
		{
			ObscuredPrefs.DeleteKey(key);
		}
		else
		{
			PlayerPrefs.DeleteKey(key);
		}
	}

	public static void AddKeyAndSave(string k, string type)
	{
		// The HashSet keeps each "key|type" only once, so repeated reads don't grow the list,
		// though the list is still rewritten on every call.
		KeyList.Add (k+"|"+type);
		string[] lis = new string[KeyList.Count];
		KeyList.CopyTo (lis);
		PlayerPrefs.SetString ("keylist", string.Join (",", lis));
	}
	
	public static int GetInt(string key, int val)
	{
	    AddKeyAndSave(key, "int");
        if (cryptageActif)
	    {
	        return ObscuredPrefs.GetInt(key, val);
	    }
		return PlayerPrefs.GetInt(key, val);
	}

	public static void SetInt(string key, int val)
	{
		AddKeyAndSave(key, "int");
		
        if (cryptageActif)
	    {
            ObscuredPrefs.SetInt(key, val);
		}
		else
		{
	    	PlayerPrefs.SetInt(key, val);
		}
	}
	
	public static string GetString(string key, string val)
	{
		AddKeyAndSave(key, "string");
        if (cryptageActif)
	    {
	        return ObscuredPrefs.GetString(key, val);
	    }
		return PlayerPrefs.GetString(key, val);
	}

	public static void SetString(string key, string val)
	{
		AddKeyAndSave(key, "string");
        if (cryptageActif)
	    {
	        ObscuredPrefs.SetString(key, val);
		}
		else
		{
	    	PlayerPrefs.SetString(key, val);
		}
	}
	 
}
