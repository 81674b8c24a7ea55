// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): the UI camera. The
// host delivers the player's clicks through Notify, which honours DisableAllInputs.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// The game's switch: while true no event reaches the UI.
	public static bool DisableAllInputs = false;

	// The camera of the first active UICamera.
	public static Camera mainCamera
	{
		get
		{
			UICamera cam = (UICamera)FindObjectOfType(typeof(UICamera));
			return (cam != null) ? cam.GetComponent<Camera>() : null;
		}
	}

	// Sends an input event (e.g. "OnClick") to an active object, unless inputs are disabled.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (DisableAllInputs || go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
