using UnityEngine;

/// <summary>
/// A path the enemies walk, its spline relative to this object's position. A path that ends where
/// others start links to them (YetiBlocs fills NextPaths); a walker picks one of them at the end.
/// </summary>
public class ValbezoPath : MonoBehaviour
{
	[SerializeField] private BaseSpline _spline = null;
	[SerializeField] private ValbezoPath[] _nextPaths = new ValbezoPath[0];

	public BaseSpline Spline
	{
		get { return _spline; }
	}

	public ValbezoPath[] NextPaths
	{
		get { return _nextPaths; }
		set { _nextPaths = value; }
	}

	/// <summary>
	/// Makes sure the spline exists; a spline without points takes the children's positions.
	/// </summary>
	public void CheckIterSpline()
	{
		if (_spline == null)
			_spline = new BaseSpline();
		if (_spline.points == null || _spline.points.Length == 0)
		{
			_spline.points = new Vector3[transform.childCount];
			int i = 0;
			foreach (Transform child in transform)
				_spline.points[i++] = child.position - transform.position;
		}
		if (_nextPaths == null)
			_nextPaths = new ValbezoPath[0];
	}

	public Vector3 GetWorldPosition(BaseSpline.SplineIterator iterator)
	{
		return iterator.GetPosition() + transform.position;
	}
}
