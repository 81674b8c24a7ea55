using UnityEngine;

public static class ComponentExtensions
{
	/// <summary>
	/// The hierarchy path "/Root/.../Name" of the component's GameObject, which GameObject.Find
	/// resolves back to it.
	/// </summary>
	public static string GetFullName(this Component component)
	{
		string fullName = "/" + component.name;
		for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
		{
			fullName = "/" + parent.name + fullName;
		}
		return fullName;
	}
}
