using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy: walks its path, takes cover in a shoot zone and shoots the bunker from there
/// (controllers in CharacterControllerShooting.cs); dies through Hittable.
/// </summary>
public class Character : Hittable
{
	public enum ECharacterType
	{
		E_CHAR_TYPE_TROOPER,
	}

	[System.Serializable]
	public class ShootProperties
	{
		public DamageProperties damage;
		public float shootInterval = 2.0f;
		[System.NonSerialized] public ShootZone shootZoneDestination;	// chosen at the path's end
	}

	public ECharacterType characterType = ECharacterType.E_CHAR_TYPE_TROOPER;
	public SpeedProperties speedProperties = new SpeedProperties();
	public ShootProperties shootProperties = new ShootProperties();

	private CharacterControllerManager _controller = null;
	public CharacterControllerManager controller
	{
		get
		{
			if (_controller == null)
				_controller = new CharacterControllerManager(this);
			return _controller;
		}
	}

	/// <summary>
	/// Starts walking along the path from its start.
	/// </summary>
	public void Init(ValbezoPath path)
	{
		controller.GetController<CharacterControllerWalking>().SetPath(path);
		controller.SetNextController<CharacterControllerWalking>();
	}

	void Update()
	{
		if (InGameScene.Paused || !IsAlive)
			return;
		controller.Update();
	}

	public override void SpecificDeath(DamageProperties info)
	{
		Debug.Log("[Character] " + name + " died");
		Destroy(gameObject);
	}
}

/// <summary>
/// A character's controllers, one of each type; a controller asked for next starts on the next
/// update.
/// </summary>
public class CharacterControllerManager
{
	private Character _character;
	private List<AbstractCharacterController> _controllers = new List<AbstractCharacterController>();
	private AbstractCharacterController _current = null;
	private AbstractCharacterController _next = null;

	public CharacterControllerManager(Character character)
	{
		_character = character;
	}

	public T GetController<T>() where T : AbstractCharacterController, new()
	{
		foreach (AbstractCharacterController c in _controllers)
			if (c is T)
				return (T)c;
		T controller = new T();
		controller.character = _character;
		_controllers.Add(controller);
		return controller;
	}

	public void SetNextController<T>() where T : AbstractCharacterController, new()
	{
		_next = GetController<T>();
	}

	public void Update()
	{
		if (_next != null)
		{
			if (_current != null)
				_current.End();
			_current = _next;
			_next = null;
			_current.Begin();
		}
		if (_current != null)
			_current.Update();
	}
}
