/*
 * Base component for anything that takes damage. Hit scales incoming damage by cover and an
 * armor-versus-ammo table, subtracts it from hitPointProperties, runs the subclass death or hit
 * hook, then notifies HitPointHasChanged listeners. Heal, Resurect and Kill set hit points
 * directly and raise the same change event. A hittable is alive while hitPoint is above zero, and
 * death raises a static event and a per-instance event before SpecificDeath.
 */
using UnityEngine;

public abstract class Hittable : MonoBehaviour {

	//event
	public delegate void onHitPointChangedCallback (Hittable obj);
	public event onHitPointChangedCallback HitPointHasChanged;

	public static event System.Action<Hittable/*obj*/> onHittableDiedGlobalEvent;
	public event System.Action<Hittable/*obj*/> onHittableDiedEvent;

	[HideInInspector] public bool takesDamage = true;

	public HittableProperties	hitPointProperties;

	[System.Serializable]
	public class ScoreProperties
	{
		public bool participateInScore = true;
		public int numberOfPoint = 10;
	}
	public ScoreProperties 		scoreProperties;

	private bool _covered = false;


	void Awake()
	{
		hitPointProperties.ResetHitPoint ();
	}

	float CoverRatio( DamageProperties info)
	{
		// Cover reduces every damage but piercing ammo's, which passes at full ratio.
		if (_covered != false)
		{
			if (info == null || info.ammoType != AmmoType.E_PIERCING)
			{
				return (StaticGameData.coverDamageRatio);
			}
		}
		return (1.0f);
	}

	float ArmorDamageTypeRatio( DamageProperties info)
	{
		if (info == null)
		{
			Debug.LogError("Hittable : null HitterInfo!");
			return (1.0f);
		}
		// Rows are armor types and columns ammo types, both enum values cast to int.
		return ( StaticGameData.damageRatioPerArmorDamageType[(int)hitPointProperties.armorType,(int)info.ammoType] );
	}

	public void Hit( DamageProperties info)
	{
		if (IsAlive == false)
		{
			return;
		}

		if (takesDamage)
		{
			// Hit reads info.Damage directly, so info is required. With 20 damage, a cover ratio
			// of 0.5 and an armor ratio of 1.5, the result is 15, and the int cast drops any
			// fraction.
			int damage = info.Damage;

			// cover, then armor vs ammo (anti-tank)
			damage = (int)(damage * CoverRatio (info) * ArmorDamageTypeRatio (info)); 

			if (info.ammoType == AmmoType.E_PIERCING && _covered)
			{
				Valbezo.UserGameCenterBFF.Instance.UnlockAchievements (Valbezo.EAchievementsBFF.E_ACHIEVEMENT_08);
			}

			// Hit points aren't clamped here and can go below zero.
			hitPointProperties.hitPoint  -= damage;
		}
		
		// Checked again after the subtraction, so only the hit that crosses zero raises death, and
		// later hits return early.
		if (IsAlive == false)
		{
			RaiseOnHittableDiedEvent();
			SpecificDeath(info);
		}
		else
		{
			SpecificHit(info);
		}
		
		// Listeners are told after the death or hit hook has run.
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
	}
	
	public void Heal(int amount)
	{
		if (IsAlive == false)
		{
			return;
		}
		// Not capped at maxHitPoint.
		hitPointProperties.hitPoint += amount;
		
		SpecificHeal();
		
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
	}
	
	public void Resurect(int amount)
	{
		if (IsAlive == true)
		{
			Debug.LogError("Attempt to resurect an alive hittable.");
			return;
		}
		hitPointProperties.hitPoint = amount;
		
		SpecificResurrect();
		
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
	}
	
	public void ResurectWithRatio(float maxHpRatio)
	{
		// maxHitPoint 200 at ratio 0.25 gives 50. A result that truncates to 0 still runs
		// SpecificResurrect but leaves IsAlive false.
		Resurect((int)(hitPointProperties.maxHitPoint * maxHpRatio));
	}
	
	public void Kill( DamageProperties info)
	{
		// Unlike Hit, there is no IsAlive check, so killing a dead hittable raises the died events
		// again.
		hitPointProperties.hitPoint = 0;
		RaiseOnHittableDiedEvent();
		SpecificDeath (info);
		
		if (HitPointHasChanged != null)
		{
			HitPointHasChanged(this);
		}
	}

	//
	// Accessors
	//
	public bool IsAlive
	{
		get
		{ 
			return hitPointProperties.hitPoint > 0;
		}
	}

	public bool Covered
	{
		get
		{
			return (_covered);
		}
		set
		{
			_covered = value;
		}
	}



	//
	// Virtual
	//
	public virtual void SpecificHit( DamageProperties info){}
	public virtual void SpecificDeath(DamageProperties info){}
	public virtual void SpecificHeal(){}
	public virtual void SpecificResurrect(){}

	private void RaiseOnHittableDiedEvent()
	{
		// Static listeners run before this instance's listeners.
		if (onHittableDiedGlobalEvent != null)
		{
			onHittableDiedGlobalEvent(this);
		}

		if(onHittableDiedEvent != null)
		{
			onHittableDiedEvent(this);
		}
	}
}
