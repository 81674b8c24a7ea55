/*
 * Walks a polyline by distance. Length sums the segment lengths, and GetPositionAtDistance
 * subtracts each segment from the distance until the rest falls inside one. SplineIterator keeps a
 * travelled distance clamped to Length, mirrored for reverse travel.
 */
using UnityEngine;

/// <summary>
/// A path through points given relative to its owner's position, followed in straight segments.
/// </summary>
[System.Serializable]
public class BaseSpline
{
	public Vector3[] points = new Vector3[0];

	public float Length
	{
		get
		{
			float length = 0;
			for (int i = 1; i < points.Length; i++)
				length += (points[i] - points[i - 1]).magnitude;
			return length;
		}
	}

	/// <summary>
	/// The point at this distance from the start, clamped to the ends.
	/// </summary>
	public Vector3 GetPositionAtDistance(float distance)
	{
		if (points.Length == 0)
			return Vector3.zero;
		for (int i = 1; i < points.Length; i++)
		{
			float segment = (points[i] - points[i - 1]).magnitude;
			// Zero-length segments are skipped, which avoids a division by zero. A negative
			// distance gives the first point. E.g. points (0,0,0), (10,0,0), (10,0,5) at distance
			// 12: 12 - 10 leaves 2 on the second segment, giving (10,0,2).
			if (distance <= segment && segment > 0)
				return Vector3.Lerp(points[i - 1], points[i], Mathf.Max(0, distance) / segment);
			distance -= segment;
		}
		return points[points.Length - 1];
	}

	public SplineIterator GetIterator()
	{
		return new SplineIterator(this, false);
	}

	public SplineIterator GetReverseIterator()
	{
		return new SplineIterator(this, true);
	}

	public class SplineIterator
	{
		private BaseSpline _spline;
		private bool _reverse;
		private float _distance;

		public SplineIterator(BaseSpline spline, bool reverse)
		{
			_spline = spline;
			_reverse = reverse;
		}

		public void Reset()
		{
			_distance = 0;
		}

		public bool IsFinished
		{
			// Length is summed on every call. With fewer than two points it is 0, so the iterator
			// is finished at once.
			get { return _distance >= _spline.Length; }
		}

		public void MoveAlong(float distance)
		{
			_distance = Mathf.Min(_distance + distance, _spline.Length);
		}

		public Vector3 GetPosition()
		{
			// Reverse uses Length minus the travelled distance, so it starts at the last point.
			return _spline.GetPositionAtDistance(_reverse ? _spline.Length - _distance : _distance);
		}
	}
}
