using UnityEngine;

public class ClimbWeight : MonoBehaviour 
{
	private Character _character;
	// Use this for initialization
	void Start () 
	{
		// _character is stored here but nothing else in this class uses it yet.
		_character = this.GetComponent<Character>();
	}

	// Update is called once per frame
	void Update () 
	{
	}
}
