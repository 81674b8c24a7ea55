using UnityEngine;

/// <summary>
/// What lies under the player's finger or mouse: the ground point and the enemy there, found by
/// casting the camera's ray through the screen point into the colliders. An enemy near the ground
/// point counts too (IsOnHittableGround). The bunker and triggers are not aimed at.
/// </summary>
public class InGameCursor : MonoBehaviour
{
	private static InGameCursor _instance = null;
	public static InGameCursor Instance
	{
		get { return _instance; }
	}

	[SerializeField] private float _hittableSearchRadius = 3.0f;

	public Vector2 ScreenSpacePosition { get; private set; }
	public Vector3 PositionOnClosestGround { get; private set; }
	public bool IsOnGround { get; private set; }
	public bool IsOnHittable { get; private set; }
	public bool IsOnHittableGround { get; private set; }
	public Hittable ClosestHittable { get; private set; }

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	private static Hittable Aimable(Collider collider)
	{
		Hittable hittable = collider.GetComponentInParent<Hittable>();
		return (hittable != null && hittable.IsAlive && !(hittable is Bunker)) ? hittable : null;
	}

	public void SetScreenPosition(Vector2 screenPosition)
	{
		ScreenSpacePosition = screenPosition;
		IsOnGround = IsOnHittable = IsOnHittableGround = false;
		ClosestHittable = null;
		Camera cam = CameraController.Instance != null ? CameraController.Instance.camera : Camera.main;
		if (cam == null)
			return;
		foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0))))
		{
			if (hit.collider.isTrigger)
				continue;
			if (hit.collider.GetComponentInParent<Hittable>() != null)
			{
				if (!IsOnHittable && Aimable(hit.collider) != null)
				{
					ClosestHittable = Aimable(hit.collider);
					IsOnHittable = true;
				}
			}
			else if (!IsOnGround)
			{
				IsOnGround = true;
				PositionOnClosestGround = hit.point;
			}
		}
		if (!IsOnHittable && IsOnGround)
		{
			float best = float.MaxValue;
			foreach (Collider collider in Physics.OverlapSphere(PositionOnClosestGround, _hittableSearchRadius))
			{
				Hittable hittable = Aimable(collider);
				float distance = hittable != null ? (hittable.transform.position - PositionOnClosestGround).sqrMagnitude : float.MaxValue;
				if (distance < best)
				{
					best = distance;
					ClosestHittable = hittable;
					IsOnHittable = IsOnHittableGround = true;
				}
			}
		}
	}
}
