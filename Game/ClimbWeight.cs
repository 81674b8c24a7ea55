using UnityEngine;

public class ClimbWeight : MonoBehaviour 
{
	private Character _ch;
	// Use this for initialization
	void Start () 
	{
		// _ch is stored here but nothing else in this class uses it yet.
		_ch = this.GetComponent<Character>();
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
