/*
 * Hides the character while it is inside a tunnel by disabling every skinned and static mesh
 * renderer and box collider beneath it, and re-enables them on leaving; other collider types are
 * left alone.
 */
using UnityEngine;

class YetiCharacter : MonoBehaviour
{
	private void OnTunnelEnter()
	{
		UpdateCharacterState(false);
	}
	private void OnTunnelLeave()
	{
		UpdateCharacterState(true);
	}

	private void UpdateCharacterState(bool bActive)
	{
		SkinnedMeshRenderer[] skinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();

		for(int i = 0 ; i < skinnedMeshes.Length; ++i)
		{
			skinnedMeshes[i].enabled = bActive;
		}

		MeshRenderer[] staticmeshes = GetComponentsInChildren<MeshRenderer>();
		
		for(int i = 0 ; i < staticmeshes.Length; ++i)
		{
			staticmeshes[i].enabled = bActive;
		}

		BoxCollider[] boxcolliders = GetComponentsInChildren<BoxCollider>();
		
		for(int i = 0 ; i < boxcolliders.Length; ++i)
		{
			boxcolliders[i].enabled = bActive;
		}
	}
}
