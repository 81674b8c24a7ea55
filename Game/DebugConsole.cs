/*
 * Builds an on-screen debug menu from a JSON asset and lets the user walk from categories to
 * commands to argument choices, then sends the chosen command and arguments to this GameObject
 * through SendMessage. Awake destroys the object unless the build config enables the console, then
 * parses the JSON into _categoryDict. _depth decides what _currentList holds: category names at 0,
 * command names of the picked category at 1, and at 2 or more the choices for argument _depth-2.
 * OnGUI draws the current page of buttons column by column and routes clicks to OnButtonClicked,
 * which raises _depth and calls UpdateDepth. A corner button toggles the panel, and Update counts
 * frames for the optional FPS label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public class DebugConsole : MonoBehaviour
{
	public TextAsset _consoleCommandsJson;
    public int _maxRows = 8;
    public int _maxColumns = 3;
    public float _marginVertical = 10f;
    public float _marginHorizontal = 10f;
    public float _spaceBetweenButtonsHorizontal = 10f;
    public float _spaceBetweenButtonsVertical = 10f;

    [SerializeField]
    private bool _show = false;
    private bool _showFPS = false;
    private bool _debugOn = false;

    private IList _currentList;
    private int _depth;
    private Dictionary<string, object> _categoryDict;
    private Dictionary<string, object> _commandDict;
    private List<object> _argList;
    private string _commandName;
    private object[] _commandArgs;

    //positions and geometry
    private float _yPos;
    private float _xPos;
    private float _width;
    private float _height;
    private float _widthPlus;
    private float _heightPlus;
    private float _widthControls;
    private float _widthControlsPlus;
    private float _screenWidth;
    private int _curRow = 0;

    private int _minIndex;
    private int _maxIndex;

    private static string sMessagePopup = "";

    /// <summary>
    /// Splits the screen into a grid of _maxColumns by _maxRows buttons plus one more row for the
    /// control buttons. For example, with a 1000x900 screen, margins and spacing of 10, 3 columns
    /// and 8 rows: button width is (1000-20-20)/3 = 320 and height is (900-20-80)/9 ≈ 88.9. The
    /// control row is split into four equal slots: (1000-20-30)/4 = 237.5.
    /// </summary>
    private void ComputeSize()
    {
        _screenWidth = Screen.width;
        float width = Screen.width - 2 * _marginHorizontal - (_maxColumns - 1) * _spaceBetweenButtonsHorizontal;
        float height = Screen.height - 2 * _marginVertical - _maxRows * _spaceBetweenButtonsVertical;
        float widthControls = Screen.width - 2 * _marginHorizontal - 3 * _spaceBetweenButtonsHorizontal;
        _width = width / _maxColumns;
        _widthPlus = _width + _spaceBetweenButtonsHorizontal;
        _widthControls = widthControls / 4;
        _widthControlsPlus = _widthControls + _spaceBetweenButtonsHorizontal;
        _height = height / (_maxRows+1);
        _heightPlus = _height + _spaceBetweenButtonsVertical;
    }

    /// <summary>
    /// When the console is disabled by build config the component returns right after Destroy, so
    /// none of the menu state is set up.
    /// </summary>
    void Awake()
    {
        bool displayConsole = PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.displayConsole") == "true";
        if (!displayConsole)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        _showFPS = PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.displayFPS") == "true";

        ComputeSize();
        _minIndex = 0;
        // A page holds one button per grid cell, so the first page covers indices 0 up to rows
        // times columns.
        _maxIndex = _maxRows * _maxColumns;
        _categoryDict = MiniJSON.Json.Deserialize(_consoleCommandsJson.text) as Dictionary<string, object>;
        _depth = 0;
        UpdateDepth();
    }

    private void ResetGUI()
    {
        _yPos = _marginVertical;
        _xPos = _marginHorizontal;
        _curRow = 0;
    }

    private bool DisplayButton(string sText)
    {
        return GUI.Button(new Rect(_xPos, _yPos, _width, _height), sText);
    }

    private bool DisplayControlButton(string sText)
    {
        return GUI.Button(new Rect(_xPos, _yPos, _widthControls, _height), sText);
    }

    /// <summary>
    /// Fills a column top to bottom; after _maxRows buttons it wraps to the top of the next column.
    /// </summary>
    private void ComputeNextButton()
    {
        ++_curRow;
        if (_curRow < _maxRows)
        {
            _yPos += _heightPlus;
        }
        else
        {
            _yPos = _marginVertical;
            _xPos += _widthPlus;
            _curRow = 0;
        }
    }

    /// <summary>
    /// Places the control row just below the button grid. The Back slot is skipped at depth 0, but
    /// its horizontal space is still reserved, so Previous and Next stay in the same place.
    /// </summary>
    private void UpdateControlButtons()
    {
        ResetGUI();
        _yPos += _maxRows * _heightPlus;

        if (_depth > 0)
        {
            if (DisplayControlButton("Back"))
            {
                --_depth;
                UpdateDepth();
            }
        }

        _xPos += _widthControlsPlus;
        if (DisplayControlButton("Previous"))
        {
            if (_minIndex > 0)
            {
                _maxIndex -= _maxRows;
                _minIndex -= _maxRows;
            }
        }

        _xPos += _widthControlsPlus;

        if (DisplayControlButton("Next"))
        {
            // Next only pages forward while the current window ends before the list does; each
            // click moves the window by _maxRows entries, in either direction.
            if (_maxIndex < _currentList.Count)
            {
                _maxIndex += _maxRows;
                _minIndex += _maxRows;
            }
        }
        
    }

    /// <summary>
    /// Every depth change returns to the first page. Each entry of _argList is read as a list of
    /// choices; anything else gives a null list.
    /// </summary>
    private void UpdateDepth()
    {
        _minIndex = 0;
        _maxIndex = _maxRows * _maxColumns;
        if (_depth == 0)
        {
            _currentList = new List<string>(_categoryDict.Keys);
        }
        else if (_depth == 1)
        {
            _currentList = new List<string>(_commandDict.Keys);
        }
        else if (_depth > 1)
        {
            int argListIndex = _depth - 2;
            if (argListIndex < _argList.Count)
            {
                _currentList = _argList[argListIndex] as List<object>;
            }
            else //execute command
            {
                LaunchCommand();
            }
        }
    }

    /// <summary>
    /// SendMessage passes the whole _commandArgs array, or null, as the single parameter of the
    /// method named _commandName on this GameObject's components. The menu then returns to the
    /// category list.
    /// </summary>
    private void LaunchCommand()
    {
        _currentList = null;
        if (_debugOn)
        {
            string argsString = string.Empty;
            if(_commandArgs!=null)
            foreach (object arg in _commandArgs)
            {
                argsString += arg.ToString();
                argsString += ", ";
            }
            Debug.Log("Launching debug command: " + _commandName + ", args: " + argsString);
        }
        SendMessage(_commandName, _commandArgs);
        _depth = 0;
        UpdateDepth();
    }
    
    /// <summary>
    /// Example: a command with two argument lists takes depth 2 to pick the first argument, depth 3
    /// to pick the second, and then runs.
    /// </summary>
    private void OnButtonClicked(int i)
    {
        string buttonFunctionName = _currentList[i].ToString();
        if (_depth == 0) //from list categories to list of commands within category
        {
            _commandDict = _categoryDict[buttonFunctionName] as Dictionary<string, object>;
            ++_depth;
            UpdateDepth();
        }
        else if (_depth == 1) //from list of commands within category to list of command arguments
        {
            _commandName = buttonFunctionName;
            _argList = _commandDict[buttonFunctionName] as List<object>;
            
            // A command whose JSON value is not a list takes no choices and runs at once with null
            // arguments.
            if (_argList != null)
            {
                _commandArgs = new object[_argList.Count];
                ++_depth;
                UpdateDepth();
            }
            else
            {
                _commandArgs = null;
                LaunchCommand();
            }
        }
        else if (_depth > 1) //we're within a command and are clicking on argument choices for that command
        {
            int argListIndex = _depth - 2;
            _commandArgs[argListIndex] = _currentList[i];
            ++argListIndex;
            if (argListIndex < _argList.Count)
            {
                ++_depth;
                UpdateDepth();
            }
            else//all args added, now launch command
            {
                LaunchCommand();
            }
        }
    }

    void OnGUI()
    {
        if (_showFPS)
        {
            var rect = new Rect(Screen.width - 90, 2f, 80, 80);
            GUI.Label(rect, "" + lastFPS, textStyle);
        }
        
        // Layout is recomputed only when the screen width changes; a change in height alone keeps
        // the old geometry.
        if (_screenWidth != Screen.width)
        {
            ComputeSize();
        }
        if (_show)
        {
            ResetGUI();
            // The loop stops at the end of the list or of the current page, whichever comes first.
            for (int i = _minIndex; i < _currentList.Count  &&  i < _maxIndex; ++i)
            {
                string buttonFunctionName = _currentList[i].ToString();
                bool isPressed = DisplayButton(buttonFunctionName);
                if (isPressed)
                {
                    OnButtonClicked(i);
                }
                ComputeNextButton();
            }

            UpdateControlButtons();
        }

        //UI for showing hide or show the debug panel
        float actionHideConsole_xPos = Screen.width - _marginHorizontal - _height;
        float actionHideConsole_yPos = Screen.height - _marginVertical - _height;

        bool isPressedDebugButton = GUI.Button(new Rect(actionHideConsole_xPos, actionHideConsole_yPos, _height, _height), "Debug");
        if (isPressedDebugButton)
        {
            _show = !_show;
			// NGUI touch input is turned off while the panel is open and turned back on when it
			// closes.
			UICamera.DisableAllInputs = _show;//disable all ngui touch inputs when debug window is open
        }
    }

    //FPS counter used by DebugConsole.OnGUI
    float fpsWindowStart;
    public int fps;
    public int lastFPS;
    public GUIStyle textStyle;

    /// <summary>
    /// Counts frames inside a one-second real-time window; the frame that closes the window is
    /// added to the published count before the counter restarts. fpsWindowStart starts at 0, so the
    /// first window opens when the app starts.
    /// </summary>
    void Update()
    {
        if (Time.realtimeSinceStartup - fpsWindowStart <= 1)
        {
            fps++;
        }
        else
        {
            lastFPS = fps + 1;
            fpsWindowStart = Time.realtimeSinceStartup;
            fps = 0;
        }
    }

    public static void ShowDebugPopup(string message)
    {
        sMessagePopup = message;
    }
}
