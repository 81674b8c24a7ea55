using UnityEngine;

/// <summary>
/// The air support the player calls (armory button, daily gift, tutorials): after a delay, bombs
/// hit every enemy within the strike radius of the point the camera looks at, or a crate lands
/// there.
/// </summary>
public class AirSupportManager : MonoBehaviour
{
	// The int values are saved (daily gift) and drawn by index (lottery).
	public enum EDropType
	{
		E_DROP_TYPE_CRATE_NORMAL,
		E_DROP_TYPE_CRATE_HEALTH,
		E_DROP_TYPE_CRATE_AMMO,
		E_DROP_TYPE_BOMBS_EXPLOSIVE,
		E_DROP_TYPE_BOMBS_NAPALM,
	}

	private static AirSupportManager _instance = null;
	public static AirSupportManager Instance
	{
		get { return _instance; }
	}

	[SerializeField] private float _strikeDelay = 1.0f;
	[SerializeField] private float _strikeRadius = 15.0f;
	[SerializeField] private DamageProperties _explosiveDamage = null;
	[SerializeField] private DamageProperties _napalmDamage = null;
	[SerializeField] private int _healthAmount = 50;

	private bool _waiting = false;
	private float _timer = 0;
	private EDropType _dropType;

	public bool LaunchedOrWaiting
	{
		get { return _waiting; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void LaunchAirSupport(EDropType dropType)
	{
		if (_waiting)
			return;
		Debug.Log("[AirSupportManager] " + dropType + " launched");
		_dropType = dropType;
		_waiting = true;
		_timer = 0;
	}

	void Update()
	{
		if (!_waiting || InGameScene.Paused)
			return;
		_timer += Time.deltaTime;
		if (_timer < _strikeDelay)
			return;
		_waiting = false;
		Vector3 target = StrikePoint();
		switch (_dropType)
		{
		case EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE:
			Strike(target, _explosiveDamage);
			break;
		case EDropType.E_DROP_TYPE_BOMBS_NAPALM:
			Strike(target, _napalmDamage);
			break;
		case EDropType.E_DROP_TYPE_CRATE_AMMO:
			DropCrate(target, new CratePattern(CratePattern.ERewardType.REWARD_TYPE_AMMO, 1));
			break;
		case EDropType.E_DROP_TYPE_CRATE_HEALTH:
			DropCrate(target, new CratePattern(CratePattern.ERewardType.REWARD_TYPE_HEALTH, _healthAmount));
			break;
		default:
			DropCrate(target, new CratePattern(CratePattern.ERewardType.REWARD_TYPE_AMMO, 1), new CratePattern(CratePattern.ERewardType.REWARD_TYPE_HEALTH, _healthAmount));
			break;
		}
	}

	/// <summary>
	/// The ground point at the centre of the view, or where the view's centre meets y = 0.
	/// </summary>
	private Vector3 StrikePoint()
	{
		Camera cam = CameraController.Instance != null ? CameraController.Instance.camera : Camera.main;
		if (cam == null)
			return Vector3.zero;
		Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
			return hit.point;
		return ray.direction.y < 0 ? ray.origin - ray.direction * (ray.origin.y / ray.direction.y) : ray.origin;
	}

	private void Strike(Vector3 target, DamageProperties damage)
	{
		Debug.Log("[AirSupportManager] strike at " + target);
		if (WaveManager.Instance == null || damage == null)
			return;
		foreach (Character character in WaveManager.Instance.ActiveEnnemies.ToArray())
		{
			Vector3 offset = character.transform.position - target;
			offset.y = 0;
			if (offset.magnitude <= _strikeRadius)
				character.Hit(damage);
		}
	}

	private void DropCrate(Vector3 target, params CratePattern[] patterns)
	{
		Crate crate = new GameObject("Crate").AddComponent<Crate>();
		crate.transform.position = target;
		crate.patterns = patterns;
		Debug.Log("[AirSupportManager] crate dropped at " + target);
	}
}
