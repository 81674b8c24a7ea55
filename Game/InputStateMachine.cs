using System;
using UnityEngine;

/// <summary>
/// What the player plays with (touch, mouse or pad); changes when another device is used.
/// Refresh is called each frame by InGameInputController.
/// </summary>
public static class InputStateMachine
{
	public enum EInputType
	{
		TOUCH,
		MOUSE,
		PAD,
	}

	public static event Action<EInputType /*oldInput*/, EInputType /*newInput*/> inputHasChanged;

	private static EInputType _currentInputType = EInputType.TOUCH;
	public static EInputType CurrentInputType
	{
		get { return _currentInputType; }
	}

	public static void Refresh()
	{
		if (Input.touchCount > 0)
			SetInputType(EInputType.TOUCH);
		else if (Input.GetMouseButtonDown(0))
			SetInputType(EInputType.MOUSE);
	}

	public static void SetInputType(EInputType inputType)
	{
		if (inputType == _currentInputType)
			return;
		EInputType old = _currentInputType;
		_currentInputType = inputType;
		if (inputHasChanged != null)
			inputHasChanged(old, inputType);
	}
}
