using UnityEngine;

/// <summary>
/// The tutorials a mission scene holds, run one after the other: Awake instantiates the first one
/// unless the tutorials are off or a tutorial mission's map is played from the map, and each
/// tutorial, once its lesson is given, calls LaunchWaveOrNextTuto to go on to the next one, or after
/// the last one to launch the wave. While a tutorial is there, the tutorial launches the first
/// wave, not the WaveManager.
/// </summary>
public class TutoInstantiator : MonoBehaviour
{
	[SerializeField] private TutoManager[] _tutos = new TutoManager[0];

	private int _currentTutoIndex = -1;
	private TutoManager _current;

	private static TutoInstantiator _instance = null;
	public static TutoInstantiator Instance { get { return _instance; } }

	private void Awake()
	{
		_instance = this;
		// The menus launch the first and the cover missions as E_MISSION_TUTO; from the map their
		// maps play as missions, without the lesson.
		bool tutoMission = System.Array.Exists(_tutos, t => t is TutoFirstMission || t is TutoCover);
		if (!TutoManager.TutoDeactivated && (!tutoMission || MissionVariables.Instance.nextMission == WaveManager.EMission.E_MISSION_TUTO))
		{
			LaunchWaveOrNextTuto(false);
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void LaunchWaveOrNextTuto(bool launchWave)
	{
		if (_currentTutoIndex + 1 < _tutos.Length)
		{
			if (_current != null)
			{
				Destroy(_current.gameObject);
			}
			_currentTutoIndex++;
			Debug.Log("[TutoInstantiator] Starting tutorial " + _tutos[_currentTutoIndex].name);
			_current = Instantiate(_tutos[_currentTutoIndex]) as TutoManager;
			_current.transform.parent = transform;
		}
		else if (launchWave)
		{
			WaveManager.Instance.LaunchWave();
		}
	}
}
