/*
 * Loads a story's lines from JSON text into a table keyed by chapter, scene and phrase.
 * LoadResources reads a text asset, records the MD5 of its raw text and passes it to LoadJSON.
 * LoadJSON builds one HistoireDBRow per array entry, stores each through AddRow and tracks the
 * highest chapter seen. Rows and arrKeys are filled together, so arrKeys keeps file order while
 * Rows gives lookup by key. GetRow reads a line back and, for an unknown key, starts loading the
 * "Main" scene and returns null.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class HistoireDB
{
    /// <summary>
    /// Lookup by row key; the first row stored under a key wins.
    /// </summary>
    public Dictionary<string, HistoireDBRow> Rows;
    /// <summary>
    /// Row keys in the order they were added, matching the entries in Rows.
    /// </summary>
    public List<string> arrKeys;
    /// <summary>
    /// Hash of the raw text, set only by LoadResources; LoadJSON alone leaves it as it was.
    /// </summary>
    public string md5;
    /// <summary>
    /// Highest chapter seen across all loads; stays -1 until a row is parsed and is never lowered,
    /// since clearing the rows does not reset it.
    /// </summary>
    public int nbChapitre = -1;

    public HistoireDB()
    {
        Rows = new Dictionary<string, HistoireDBRow>();
        arrKeys = new List<string>();
    }
	/// <summary>
	/// Returns false without touching any state when no text asset is found under that resource
	/// path.
	/// </summary>
	public bool LoadResources(string file) {
		TextAsset txt = Resources.Load(file) as TextAsset;
		if (txt == null) {
			return false;
		}
		string str = txt.ToString();
		md5 = MD5.Md5Sum(str);
		LoadJSON(str);
		return true;
	}

    public void LoadJSON(string str)
    {
        var N = JSON.Parse(str);
		int maxRow = N["HistoireDB"].Count;
		// Existing rows are cleared unless the text is exactly "{}", in which case earlier rows
		// are kept and new ones appended.
		if (str != "{}") {
			Rows.Clear();
			arrKeys.Clear();
		}
        for (var i = 0; i < maxRow; i++)
        {
            var R = new HistoireDBRow(N["HistoireDB"][i]);
    		AddRow(R);
			// For example rows from chapters 1, 3 and 2 leave nbChapitre at 3.
			nbChapitre = Mathf.Max ( nbChapitre, R._CHAPITRE );
        }
    }
    public void AddRow(HistoireDBRow R)
    {
        // A duplicate key makes Rows.Add throw before arrKeys.Add, so the two collections stay in
        // step; the error is logged and the duplicate row is dropped.
        try {
            Rows.Add(R._KEY, R);
            arrKeys.Add(R._KEY);

        }catch(System.Exception e) {
            Debug.LogError (e);
            Debug.LogError (R._KEY + " TWICE");
        }
    }
    public HistoireDBRow GetRow(string s)
    {
        if (Rows.ContainsKey(s))
        {
            return Rows[s];
        }
        else
        {
            // An unknown key starts the async load of the "Main" scene and returns null, so
            // callers must check for null before using the row.
            Application.LoadLevelAsync( "Main" );
            return null;
        }
    }
}

/// <summary>
/// Holds one parsed line of the story: text and speaker, branching data, up to four character,
/// background and foreground image slots with position, fade and translation, and four sounds with
/// volumes.
/// </summary>
public class HistoireDBRow
{
    /// <summary>
    /// Built from the numeric fields, for example chapter 2, scene 3, phrase 5 gives
    /// "PHRASE_2_3_5"; rows with the same three numbers collide in HistoireDB.AddRow.
    /// </summary>
    public string _KEY;
    public int _CHAPITRE;
    public int _SCENE;
    public int _PHRASE;
    public string _NEXT;
    public string _TEXT;
    public string _PNJ;
    /// <summary>
    /// Filled from the same "text" and "pnj" fields as _TEXT and _PNJ, so both pairs start with
    /// equal values.
    /// </summary>
    public string _TEXT_BASE;
    public string _PNJ_BASE;
    public string _VAR;
    public string _TYPE;
    public int _INFLUENCE;
    public string _INFLUENCECONDITION;
    public bool _VIBRATIONTEL;
    public bool _VIBRATIONIMAGE;
    public string _IMAGEGAIN;
    public string _PNJ1IMG;
    public float _PNJ1X;
    public float _PNJ1Y;
    public string _PNJ1FADE;
    public string _PNJ1TRANSLATION;
    public string _PNJ2IMG;
    public float _PNJ2X;
    public float _PNJ2Y;
    public string _PNJ2FADE;
    public string _PNJ2TRANSLATION;
    public string _PNJ3IMG;
    public float _PNJ3X;
    public float _PNJ3Y;
    public string _PNJ3FADE;
    public string _PNJ3TRANSLATION;
    public string _PNJ4IMG;
    public float _PNJ4X;
    public float _PNJ4Y;
    public string _PNJ4FADE;
    public string _PNJ4TRANSLATION;
    public string _BG1IMG;
    public float _BG1X;
    public float _BG1Y;
    public string _BG1FADE;
    public string _BG1TRANSLATION;
    public string _BG2IMG;
    public float _BG2X;
    public float _BG2Y;
    public string _BG2FADE;
    public string _BG2TRANSLATION;
    public string _BG3IMG;
    public float _BG3X;
    public float _BG3Y;
    public string _BG3FADE;
    public string _BG3TRANSLATION;
    public string _BG4IMG;
    public float _BG4X;
    public float _BG4Y;
    public string _BG4FADE;
    public string _BG4TRANSLATION;
    public string _FG1IMG;
    public float _FG1X;
    public float _FG1Y;
    public string _FG1FADE;
    public string _FG1TRANSLATION;
    public string _FG2IMG;
    public float _FG2X;
    public float _FG2Y;
    public string _FG2FADE;
    public string _FG2TRANSLATION;
    public string _FG3IMG;
    public float _FG3X;
    public float _FG3Y;
    public string _FG3FADE;
    public string _FG3TRANSLATION;
    public string _FG4IMG;
    public float _FG4X;
    public float _FG4Y;
    public string _FG4FADE;
    public string _FG4TRANSLATION;
    public string _SOUND1;
    public string _SOUND2;
    public string _SOUND3;
    public string _SOUND4;
    public string _CAMERA_ZOOM;
    public string _CAMERA_TRANSLATE;
    public string _QTE;
    public float _SOUND1_VOLUME;
    public float _SOUND2_VOLUME;
    public float _SOUND3_VOLUME;
    public float _SOUND4_VOLUME;

    public HistoireDBRow(JSONNode Node)
    {
        // Numeric and boolean fields use SimpleJSON's As conversions; string fields take the
        // node's Value as read.
        _CHAPITRE = Node["chapitre"].AsInt;
        _SCENE = Node["scene"].AsInt;
        _PHRASE = Node["phrase"].AsInt;
        _KEY = "PHRASE_" + _CHAPITRE + "_" + _SCENE + "_" + _PHRASE;
        _NEXT = Node["next"].Value;
        _TEXT = Node["text"].Value;
        _PNJ = Node["pnj"].Value;
        _TEXT_BASE = Node["text"].Value;
        _PNJ_BASE = Node["pnj"].Value;
        _TYPE = Node["type"].Value;
        _VAR = Node["var"].Value;
        _INFLUENCE = Node["influence"].AsInt;
        _INFLUENCECONDITION = Node["influencecondition"].Value;
        _VIBRATIONTEL = Node["vibrationtel"].AsBool;
        _VIBRATIONIMAGE = Node["vibrationimage"].AsBool;
        _IMAGEGAIN = Node["imagegain"].Value;
        _PNJ1IMG = Node["pnj1img"].Value;
        _PNJ1X = Node["pnj1x"].AsFloat;
        _PNJ1Y = Node["pnj1y"].AsFloat;
        _PNJ1FADE = Node["pnj1fade"].Value;
        _PNJ1TRANSLATION = Node["pnj1translation"].Value;
        _PNJ2IMG = Node["pnj2img"].Value;
        _PNJ2X = Node["pnj2x"].AsFloat;
        _PNJ2Y = Node["pnj2y"].AsFloat;
        _PNJ2FADE = Node["pnj2fade"].Value;
        _PNJ2TRANSLATION = Node["pnj2translation"].Value;
        _PNJ3IMG = Node["pnj3img"].Value;
        _PNJ3X = Node["pnj3x"].AsFloat;
        _PNJ3Y = Node["pnj3y"].AsFloat;
        _PNJ3FADE = Node["pnj3fade"].Value;
        _PNJ3TRANSLATION = Node["pnj3translation"].Value;
        _PNJ4IMG = Node["pnj4img"].Value;
        _PNJ4X = Node["pnj4x"].AsFloat;
        _PNJ4Y = Node["pnj4y"].AsFloat;
        _PNJ4FADE = Node["pnj4fade"].Value;
        _PNJ4TRANSLATION = Node["pnj4translation"].Value;
        _BG1IMG = Node["bg1img"].Value;
        _BG1X = Node["bg1x"].AsFloat;
        _BG1Y = Node["bg1y"].AsFloat;
        _BG1FADE = Node["bg1fade"].Value;
        _BG1TRANSLATION = Node["bg1translation"].Value;
        _BG2IMG = Node["bg2img"].Value;
        _BG2X = Node["bg2x"].AsFloat;
        _BG2Y = Node["bg2y"].AsFloat;
        _BG2FADE = Node["bg2fade"].Value;
        _BG2TRANSLATION = Node["bg2translation"].Value;
        _BG3IMG = Node["bg3img"].Value;
        _BG3X = Node["bg3x"].AsFloat;
        _BG3Y = Node["bg3y"].AsFloat;
        _BG3FADE = Node["bg3fade"].Value;
        _BG3TRANSLATION = Node["bg3translation"].Value;
        _BG4IMG = Node["bg4img"].Value;
        _BG4X = Node["bg4x"].AsFloat;
        _BG4Y = Node["bg4y"].AsFloat;
        _BG4FADE = Node["bg4fade"].Value;
        _BG4TRANSLATION = Node["bg4translation"].Value;
        _FG1IMG = Node["fg1img"].Value;
        _FG1X = Node["fg1x"].AsFloat;
        _FG1Y = Node["fg1y"].AsFloat;
        _FG1FADE = Node["fg1fade"].Value;
        _FG1TRANSLATION = Node["fg1translation"].Value;
        _FG2IMG = Node["fg2img"].Value;
        _FG2X = Node["fg2x"].AsFloat;
        _FG2Y = Node["fg2y"].AsFloat;
        _FG2FADE = Node["fg2fade"].Value;
        _FG2TRANSLATION = Node["fg2translation"].Value;
        _FG3IMG = Node["fg3img"].Value;
        _FG3X = Node["fg3x"].AsFloat;
        _FG3Y = Node["fg3y"].AsFloat;
        _FG3FADE = Node["fg3fade"].Value;
        _FG3TRANSLATION = Node["fg3translation"].Value;
        _FG4IMG = Node["fg4img"].Value;
        _FG4X = Node["fg4x"].AsFloat;
        _FG4Y = Node["fg4y"].AsFloat;
        _FG4FADE = Node["fg4fade"].Value;
        _FG4TRANSLATION = Node["fg4translation"].Value;
        _SOUND1 = Node["sound1"].Value;
        _SOUND2 = Node["sound2"].Value;
        _SOUND3 = Node["sound3"].Value;
        _SOUND4 = Node["sound4"].Value;

        // A volume that is absent or blank defaults to 1 rather than the 0 a float conversion
        // would give; for example an entry without "sound1volume" plays at volume 1.
        if (Node["sound1volume"] != null && Node["sound1volume"].Value != string.Empty)
        {
            _SOUND1_VOLUME = Node["sound1volume"].AsFloat;
        }
        else
        {
            _SOUND1_VOLUME = 1;
        }

        if (Node["sound2volume"] != null && Node["sound2volume"].Value != string.Empty)
        {
            _SOUND2_VOLUME = Node["sound2volume"].AsFloat;
        }
        else
        {
            _SOUND2_VOLUME = 1;
        }

        if (Node["sound3volume"] != null && Node["sound3volume"].Value != string.Empty)
        {
            _SOUND3_VOLUME = Node["sound3volume"].AsFloat;
        }
        else
        {
            _SOUND3_VOLUME = 1;
        }

        if (Node["sound4volume"] != null && Node["sound4volume"].Value != string.Empty)
        {
            _SOUND4_VOLUME = Node["sound4volume"].AsFloat;
        }
        else
        {
            _SOUND4_VOLUME = 1;
        }

        // The camera and QTE fields fall back to an empty string when the node compares equal to
        // null.
        if (Node["camerazoom"] != null)
        {
            _CAMERA_ZOOM = Node["camerazoom"].Value;
        }
        else
        {
            _CAMERA_ZOOM = string.Empty;
        }

        if (Node["cameratranslate"] != null)
        {
            _CAMERA_TRANSLATE = Node["cameratranslate"].Value;
        }
        else
        {
            _CAMERA_TRANSLATE = string.Empty;
        }

        if (Node["qte"] != null)
        {
            _QTE = Node["qte"].Value;
        }
        else
        {
            _QTE = string.Empty;
        }
    }
}
