using UnityEngine;

public abstract class AbstractCharacterController
{
	public Character character;

	public virtual void Begin() {}
	public virtual void End() {}
	public abstract void Update();
}

/// <summary>
/// Walks the path, then a linked path, and at the last end goes to the closest shoot zone.
/// </summary>
public class CharacterControllerWalking : AbstractCharacterController
{
	private ValbezoPath _path = null;
	private BaseSpline.SplineIterator _iterator = null;

	public void SetPath(ValbezoPath path)
	{
		_path = path;
		_iterator = null;
		if (path != null)
		{
			path.CheckIterSpline();
			_iterator = path.Spline.GetIterator();
			_iterator.Reset();
			character.transform.position = path.GetWorldPosition(_iterator);
		}
	}

	public override void Update()
	{
		float step = character.speedProperties.CurrentSpeed * Time.deltaTime;
		if (_iterator != null && !_iterator.IsFinished)
		{
			_iterator.MoveAlong(step);
			character.transform.position = _path.GetWorldPosition(_iterator);
			return;
		}
		if (_path != null && _path.NextPaths.Length > 0)
		{
			SetPath(_path.NextPaths[Random.Range(0, _path.NextPaths.Length)]);
			return;
		}
		ShootZone zone = character.shootProperties.shootZoneDestination;
		if (zone == null)
			zone = character.shootProperties.shootZoneDestination = CoverFeedback.FindClosestShootZone(character.transform.position);
		Vector3 toZone = zone != null ? zone.transform.position - character.transform.position : Vector3.zero;
		if (toZone.magnitude <= step)
		{
			character.transform.position += toZone;
			character.controller.SetNextController<CharacterControllerShooting>();
		}
		else
		{
			character.transform.position += toZone.normalized * step;
		}
	}
}

/// <summary>
/// In its shoot zone the character is in cover and shoots the bunker at each interval.
/// </summary>
public class CharacterControllerShooting : AbstractCharacterController
{
	private float _timer = 0;

	/// <summary>
	/// The tutorial's character shoots from this zone, wherever it was placed.
	/// </summary>
	public void InitForTuto(ShootZone shootZone)
	{
		character.shootProperties.shootZoneDestination = shootZone;
	}

	public override void Begin()
	{
		Debug.Log("[Character] " + character.name + " takes cover");
		character.Covered = true;
		_timer = 0;
	}

	public override void End()
	{
		character.Covered = false;
	}

	public override void Update()
	{
		_timer += Time.deltaTime;
		if (_timer < character.shootProperties.shootInterval)
			return;
		_timer = 0;
		Bunker bunker = Bunker.Instance;
		if (bunker != null && bunker.IsAlive && character.shootProperties.damage != null)
		{
			Debug.Log("[Character] " + character.name + " shoots the bunker");
			bunker.Hit(character.shootProperties.damage);
		}
	}
}
