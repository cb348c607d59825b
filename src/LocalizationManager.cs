/*
 * Serves translated text from a comma-separated table loaded from Resources at Data/Localization.
 * Each row holds a key followed by one column per language. The device's system language picks the
 * column that Get returns, and unlisted languages use English. A lookup that misses logs an error
 * and returns the key itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Krill;


public class LocalizationManager {
    private static LocalizationManager _Instance = null;
	/// <summary>
	/// Zero-based index into a row's translation columns: cell k+1 of a row holds language k.
	/// </summary>
	private int _LanguageNum;
	/// <summary>
	/// Used only in log messages; LoadStrings reads the same table whatever this name is.
	/// </summary>
	private string _LoadedFileName = string.Empty;
	private Dictionary<string, List<string>> _Strings = new Dictionary<string, List<string>>();

    public LocalizationManager() {
		LoadLocalization();
    }

    public static LocalizationManager Instance {
		get{
			if(_Instance == null){
				_Instance = new LocalizationManager();
			}
			return _Instance;
		}
    }

    private void LoadLocalization() {
		
		_Strings.Clear();
		
		// Languages outside these nine fall to the default case and read column 0, the one English
		// uses.
		switch(Application.systemLanguage){
		case SystemLanguage.English:
			_LoadedFileName = "English";
			_LanguageNum = 0;
			break;
		case SystemLanguage.Spanish:
			_LoadedFileName = "Spanish";
			_LanguageNum = 1;
			break;
		case SystemLanguage.French:
			_LoadedFileName = "French";
			_LanguageNum = 2;
			break;
		case SystemLanguage.ChineseTraditional:
			_LoadedFileName = "TraditionalChinese";
			_LanguageNum = 3;
			break;
		case SystemLanguage.Italian:
			_LoadedFileName = "Italian";
			_LanguageNum = 4;
			break;
		case SystemLanguage.Korean:	
			_LoadedFileName = "Korean";
			_LanguageNum = 5;
			break;
		case SystemLanguage.Japanese:
			_LoadedFileName = "Japanese";
			_LanguageNum = 6;
			break;
		case SystemLanguage.German:
			_LoadedFileName = "German";
			_LanguageNum = 7;
			break;
		case SystemLanguage.Russian:
			_LoadedFileName = "Russian";
			_LanguageNum = 8;
			break;
		default:
			_LoadedFileName = "English";
			_LanguageNum = 0;
			break;
		}
		
        LoadStrings();
    }

	public string Get(string inKey) {
		if(inKey == string.Empty){
			Debug.LogWarning("Empty Key! " + StackTraceUtility.ExtractStackTrace());
			return string.Empty;
		}

        // This new list is discarded, because TryGetValue sets returnValue to null on a miss,
        // which the next check catches. A null inKey gets past the empty check and makes
        // TryGetValue throw.
        List<string> returnValue = new List<string>();
        _Strings.TryGetValue(inKey, out returnValue);

        // Example: row "HELLO,Hello,Hola" gives ["Hello","Hola"]. With _LanguageNum 1 this returns
        // "Hola"; with _LanguageNum 5 the count check fails and "HELLO" is returned.
        if (returnValue == null || _LanguageNum >= returnValue.Count || string.IsNullOrEmpty(returnValue[_LanguageNum]))
        {
			Debug.LogError("String with key \"" + inKey + "\" is missing from " + _LoadedFileName);
            return inKey;
        }
        return returnValue[_LanguageNum];
	}
	
	/// <summary>
	/// Always reads column 1 whatever the system language, and falls back to column 0 when that
	/// cell is absent or empty.
	/// </summary>
	public string GetSpanish(string inKey){
		if(inKey == string.Empty){
			Debug.LogWarning("Empty Key! " + StackTraceUtility.ExtractStackTrace());
			return string.Empty;
		}

        List<string> returnValue = new List<string>();
        _Strings.TryGetValue(inKey, out returnValue);

        if (returnValue == null || returnValue.Count == 0)
        {
			Debug.LogError("String with key \"" + inKey + "\" is missing from " + _LoadedFileName);			
            return inKey;
        }
		else if (returnValue.Count <= 1 || returnValue[1] == null || returnValue[1] == string.Empty)
        {
			Debug.Log("Missing Spanish version with key \"" + inKey + "\" returning \"" + returnValue[0] + "\"");			
            return returnValue[0];
        }
        return returnValue[1];
	}

	private void LoadStrings(){
		TextAsset loadedTable = Resources.Load("Data/Localization") as TextAsset;
		string[] lines = loadedTable.text.Split('\n');
		string[] tempSplit; 
		for(int i = 0; i < lines.Length; i++){
            tempSplit = lines[i].Split(',');
            // The first row for a key wins. Later duplicates, and rows whose first cell is empty
            // such as a blank line, are skipped.
            if (_Strings.ContainsKey(tempSplit[0]) || tempSplit[0] == string.Empty)
            {
                continue;
            }

			_Strings[tempSplit[0]] = new List<string>(); 
			for(int j = 1; j < tempSplit.Length; j++){
				// '^' stands for a comma inside a cell, since commas separate cells, and a literal
				// backslash-n becomes a real line break.
				tempSplit[j] = tempSplit[j].Replace("^", ",");
				tempSplit[j] = tempSplit[j].Replace("\\n", "\n");
				_Strings[tempSplit[0]].Add(tempSplit[j]);
			}
		}
	}
}
