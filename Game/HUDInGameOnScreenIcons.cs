using UnityEngine;

/// <summary>
/// The icons at the screen's border that point at enemies out of view; the debug console toggles
/// them.
/// </summary>
public class HUDInGameOnScreenIcons : MonoBehaviour
{
	[SerializeField] private GameObject _borderIconsRoot = null;

	private bool _displayBorderIcons = true;

	public bool DisplayBorderIcons
	{
		get { return _displayBorderIcons; }
		set
		{
			_displayBorderIcons = value;
			if (_borderIconsRoot != null)
				_borderIconsRoot.SetActive(value);
		}
	}
}
