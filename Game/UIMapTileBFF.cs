using UnityEngine;

/// <summary>
/// One mission tile of the map. LevelName is the mission's scene name. The tile shows the child
/// object of its state, and a press on a pickable tile (any state but Closed and
/// FinishedButForcedClosed) selects it on the map screen.
/// </summary>
public class UIMapTileBFF : MonoBehaviour
{
	public enum EMapTileState
	{
		Closed,
		Current,
		CurrentSelected,
		Selected,
		Finished,
		FinishedButForcedClosed,
	}

	public string LevelName;

	// One object per state, in EMapTileState order; only the current state's one is shown.
	[SerializeField] private GameObject[] _stateObjects = new GameObject[0];

	private EMapTileState _currentState = EMapTileState.Closed;

	public EMapTileState CurrentState
	{
		get { return _currentState; }
		set
		{
			_currentState = value;
			for (int i = 0; i < _stateObjects.Length; i++)
			{
				if (_stateObjects[i] != null)
					_stateObjects[i].SetActive(i == (int)value);
			}
		}
	}

	public bool IsPickable
	{
		get { return _currentState != EMapTileState.Closed && _currentState != EMapTileState.FinishedButForcedClosed; }
	}

	void OnClick()
	{
		FakePress();
	}

	public void FakePress()
	{
		if (IsPickable && MapMenuScreenBFF.Instance != null)
			MapMenuScreenBFF.Instance.SelectMission(this);
	}
}
