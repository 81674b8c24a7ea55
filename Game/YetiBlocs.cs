/*
 * Snaps blocks to a 16 by 8 grid, flags blocks that share a position, and links ValbezoPath
 * objects whose ends meet. A static flag shared by every block gates the relinking: it starts
 * true, CheckBlocsInEditor sets it whenever it rescans, and UpdateAllPathChild clears it, so only
 * the first Awake after a rescan relinks.
 */
using UnityEngine;

using System.Collections.Generic;


[ExecuteInEditMode]
public class YetiBlocs : MonoBehaviour
{
	private const float WIDTHBLOCK = 16.0f;
	private const float HEIGHTBLOCK = 8.0f;
	private const float DEPTHBLOCK = 1.0f;

	Vector3 _oldPosition = new Vector3();
	Vector3 _lastFramePosition = new Vector3();

	bool _bTagAsBadBlock = false;

	static bool _bNeedToUpdatePath = true;

	public int Row
	{
		get
		{
			// Cell index along x, floored: 40 / 16 gives 2, and -1 gives -1.
			return Mathf.FloorToInt(transform.localPosition.x / WIDTHBLOCK);
		}
	}

	public int Column
	{
		get
		{
			return Mathf.FloorToInt(transform.localPosition.y / HEIGHTBLOCK);
		}
	}

	void Awake()
	{
		ForcePosition();
		UpdateAllPathChild();

		_lastFramePosition = transform.localPosition;
	}

	void Update()
	{
		
	}

	public void ForcePosition()
	{
		// Floors, then subtracts C#'s signed remainder: 37.6 becomes 37 - 5 = 32, while -5.2
		// becomes -6 - (-6) = 0.
		float positionX = Mathf.Floor(transform.localPosition.x);
		float positionY = Mathf.Floor(transform.localPosition.y);

		positionX -= (positionX % YetiBlocs.WIDTHBLOCK);
		positionY -= (positionY % YetiBlocs.HEIGHTBLOCK);

		transform.localPosition = new Vector3(positionX, positionY, positionY * -1.0f);
	}

	public bool CheckBlocsInEditor(bool bForceTest)
	{
		bool b_OK = true;
		
		_bTagAsBadBlock = false;

		// Only a moved block or a forced call rescans; otherwise it returns true with its tag
		// cleared. The scan stops at the first duplicate and tags both blocks.
		if (_oldPosition != transform.localPosition || bForceTest)
		{
			_oldPosition = transform.localPosition;

			_bNeedToUpdatePath = true;

			YetiBlocs[] allBlocs = (YetiBlocs[])Object.FindObjectsOfType(typeof(YetiBlocs));
			
			foreach(YetiBlocs blocs in allBlocs)
			{
				if(blocs != this && blocs.transform.localPosition == transform.localPosition)
				{
					Debug.LogWarning("[Yeti] Blocs " + blocs.name + " and Blocs " + name + " are at the same position ! " + blocs.transform.localPosition);

					_bTagAsBadBlock = true;
					blocs._bTagAsBadBlock = true;

					b_OK = false;
					break;
				}
			}
		}

		return b_OK;
	}

	static void UpdateAllPathChild()
	{
		if(!_bNeedToUpdatePath)
			return;

		_bNeedToUpdatePath = false;

		// Links are only added, never removed; the set keeps existing NextPaths and drops
		// duplicates.
		ValbezoPath[] valbezoPaths = (ValbezoPath[])Object.FindObjectsOfType(typeof(ValbezoPath));

		foreach(ValbezoPath path in valbezoPaths)
		{
			HashSet<ValbezoPath> nextValbezoPaths = new HashSet<ValbezoPath>();

			// ADD if need
			foreach(ValbezoPath nextPath in path.NextPaths)
			{
				nextValbezoPaths.Add(nextPath);
			}

			path.CheckIterSpline();
			BaseSpline.SplineIterator from = path.Spline.GetReverseIterator();

			// The reverse iterator's first position, in world space, is compared with each other
			// path's forward start.
			from.Reset();

			Vector3 fromPosition = from.GetPosition() + path.transform.position;

			foreach(ValbezoPath others in valbezoPaths)
			{
				if(others != path && !nextValbezoPaths.Contains(others))
				{
					others.CheckIterSpline();

					BaseSpline.SplineIterator to = others.Spline.GetIterator();

					to.Reset();

					Vector3 toPosition = to.GetPosition() + others.transform.position;

					Vector3 distanceVector = fromPosition - toPosition;

					// Depth is ignored; points within 16 * 0.125 = 2 units in x and y count as
					// connected.
					distanceVector.z = 0;

					if(distanceVector.magnitude < WIDTHBLOCK * 0.125f)
					{
						nextValbezoPaths.Add(others);
					}
				}
			}

			path.NextPaths = new ValbezoPath[nextValbezoPaths.Count];

			// SET
			int i = 0;
			foreach(ValbezoPath nextPath in nextValbezoPaths)
			{
				path.NextPaths[i] = nextPath;
				i++;
			}
		}
	}

    void OnDrawGizmos()
    {

    }
}
