using System;
using UnityEngine;

/// <summary>
/// Base of the weapons' magazine controllers: the shells (serialized configuration) and the events
/// the HUD listens to. The controllers define Start, Update, CanShoot, UseABullet and Reload themselves.
/// </summary>
[Serializable]
public class AbstractMagazine
{
    [Serializable]
    public class MagazineProperties
    {
        public int maxShells = 5;
        [HideInInspector]
        public int currentNbShells;

        public bool Empty { get { return currentNbShells <= 0; } }

        public void Reload()
        {
            currentNbShells = maxShells;
        }
    }

    public MagazineProperties magazineProperties = new MagazineProperties();

    /// <summary>Reload progress from 0 to 1 (0 when no reload runs).</summary>
    public event Action<float> cooldownProgress;
    public event Action bulletHasBeenUsed;

    protected void CooldownProgressEvent(float ratio)
    {
        if (cooldownProgress != null)
            cooldownProgress(ratio);
    }

    protected void BulletHasBeenUsedEvent()
    {
        if (bulletHasBeenUsed != null)
            bulletHasBeenUsed();
    }
}
