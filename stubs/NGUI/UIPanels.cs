// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): panels, roots and
// the plain containers and assets that the game references; nothing is drawn or clipped.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	private List<UIWidget> mWidgets = new List<UIWidget>();

	public Transform cachedTransform { get { return transform; } }

	public void AddWidget(UIWidget w)
	{
		if (w != null && !mWidgets.Contains(w))
			mWidgets.Add(w);
	}
}

// Fades a whole panel: its widgets take this alpha.
public class UIPanelAlpha : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	// Height of the screen in UI units.
	public int activeHeight = 640;
}

public class UIAnchor : MonoBehaviour { }

public class UIGrid : MonoBehaviour { }

public class UIFont : MonoBehaviour { }

public class UIAtlas : MonoBehaviour { }

public class UIDraggablePanel : MonoBehaviour
{
	// The content's extent, in the panel's own space, from the positions of its widgets.
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			for (int i = 0; i < widgets.Length; i++)
			{
				Vector3 p = transform.InverseTransformPoint(widgets[i].transform.position);
				if (i == 0) b = new Bounds(p, Vector3.zero);
				else b.Encapsulate(p);
			}
			return b;
		}
	}

	// Moves the content by a world-space offset.
	public void MoveAbsolute(Vector3 absolute)
	{
		transform.position += absolute;
	}

	// Nothing is clipped in the stand-in, so the content is never outside the view.
	public void RestrictWithinBounds(bool instant) { }
}
