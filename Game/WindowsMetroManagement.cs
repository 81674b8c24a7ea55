/*
 * Declares fields only: a pause logo, a text style, cameras and a pause flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowsMetroManagement : MonoBehaviour
{	
	
	[SerializeField] private Texture2D _LogoText;	
	[SerializeField] private GUIStyle _PauseTextStyle;
	
	private Camera _cam;
	private Camera _PauseCamera = null;
	private bool _bDisplayPauseMenu = false;
	
	List<Camera> _CamList;
	
}
