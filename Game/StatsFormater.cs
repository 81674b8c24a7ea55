using UnityEngine;
using Valbezo.Game;

public class StatsFormater : MonoBehaviour
{
	//This script gives you the result of a word key of the DDL
	public void Init() 
	{
		// Each case reads the stored value under _saveEntry and writes a fixed fallback when the
		// key is missing, so the label never keeps stale text.
		int iResult = 0;
		string sResult = string.Empty;
		float fResult = 0f;
		
		switch (_format)
		{
		case EFormat.E_MONEY:
			iResult = 0;
			if ( false == UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, _saveEntry, out iResult) )
			{
				GetComponent<UILabel>().text = "0$";
			}
			else
			{
				GetComponent<UILabel>().text = iResult.ToString() + "$";
			}
			break;
		case EFormat.E_INT:
			iResult = 0;
			if ( false == UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, _saveEntry, out iResult) )
			{
				GetComponent<UILabel>().text = "0";
			}
			else
			{
				GetComponent<UILabel>().text = iResult.ToString();
			}
			break;
		case EFormat.E_PLUSONE:
			iResult = 0;
			if ( false == UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, _saveEntry, out iResult) )
			{
				// A missing entry shows "1", matching a stored 0 plus one.
				GetComponent<UILabel>().text = "1";
			}
			else
			{
				GetComponent<UILabel>().text = (iResult + 1).ToString();
			}
			break;
		case EFormat.E_TEXT:
			sResult = string.Empty;
			if ( false == UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, _saveEntry, out sResult) )
			{
				GetComponent<UILabel>().text = string.Empty;
			}
			else
			{
				GetComponent<UILabel>().text = sResult;
			}
			break;
		case EFormat.E_TIME:
			fResult = 0f;
			if ( false == UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, _saveEntry, out fResult) )
			{
				GetComponent<UILabel>().text = "0:00";
			}
			else
			{
				// Stored value is seconds. Example: 125.7 gives "02:05"; minutes are padded to two
				// digits, unlike TextCounter.TimeFormatter.
				GetComponent<UILabel>().text = string.Format ("{0:00}:{1:00}", 
				                                              Mathf.Floor(fResult / 60),
				                                              Mathf.Floor(fResult) % 60);
			}
			break;
		}
	}
	
	//These are the available formats to expose to the editor
	private enum EFormat
	{
		E_MONEY,   //A dollar symbol
		E_INT,     //A straight number.
		E_TIME,    //A number formatted to the X:XX format
		E_TEXT,     //The string need to have the same Id of the DDL Key
		E_PLUSONE, //INTEGER + 1
	};
	
	[SerializeField]	private string _saveEntry;
	[SerializeField]	private EFormat _format = EFormat.E_TEXT;
} //end class
