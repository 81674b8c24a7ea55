/*
 * At Start, builds a map from each BoxCollider below this object and a direction to the nearest
 * collider in that direction, using world x and y only. For each collider, AllDirection sorts
 * every collider, itself included, into one of four 45-degree sectors or E_STAY and keeps the
 * closest in each sector. OnDrawGizmos then draws the links in the scene view, one colour per
 * direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationGraph : MonoBehaviour {

    private enum EDirection{ E_LEFT, E_RIGHT, E_TOP, E_BOT, E_STAY, }
    /// <summary>
    /// The key is a collider paired with a direction, and the value is its nearest neighbour that
    /// way. A key is absent when no collider lies in that direction.
    /// </summary>
    private Dictionary<KeyValuePair<BoxCollider, EDirection> ,BoxCollider> directions;
    /// <summary>
    /// All child colliders, collected once at Start; colliders added later are not part of the
    /// graph.
    /// </summary>
    private BoxCollider[] buttons;

	// Use this for initialization
	void Start () {
        directions = new Dictionary<KeyValuePair<BoxCollider, EDirection>, BoxCollider>();
        buttons =  GetComponentsInChildren<BoxCollider>();
        foreach(BoxCollider buttonCurrent in buttons)
        {
            AllDirection(buttonCurrent.transform.position.x, buttonCurrent.transform.position.y, buttonCurrent);
        }

        
	}

    public void CreateXML(string filename)
    {
        Start();
    }

    public void LoadXML(string filename) 
    { 
    }

    //get button with name or NULL 
    private BoxCollider getButton(string name)
    {
        //button with name 
        foreach (BoxCollider button in buttons ) 
        { 
            string trans = button.ToString();
            if (button.ToString() == name)
            {
                return button;
            }
        }
        return null; 
    }

    //get direction with string
    private EDirection GetEDirection(string name)
    {
        if ("E_LEFT" == name)
        {
            return EDirection.E_LEFT;
        }
        else if ("E_RIGHT" == name)
        {
            return EDirection.E_RIGHT;
        }
        else if ("E_TOP" == name)
        {
            return EDirection.E_TOP;
        }
        else if ("E_BOT" == name)
        {
            return EDirection.E_BOT;
        }
        else
        {
            return EDirection.E_STAY;
        }
    }

    //draw debug
    private void OnDrawGizmos() 
    {
        if (buttons == null)
        {
            return;
        }
        foreach(BoxCollider button in buttons)
        {
            EDirection direction = EDirection.E_RIGHT;
            KeyValuePair<BoxCollider, EDirection> buttonCurrent = new KeyValuePair<BoxCollider, EDirection>(button, direction);
            if (directions.ContainsKey(buttonCurrent)) 
            {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(TranslatePositionRight(button) + new Vector3( 0.015f, 0.015f, 0.015f ), TranslatePositionLeft(directions[buttonCurrent]) + new Vector3( 0.015f, 0.015f, 0.015f ));
            }
            
            direction = EDirection.E_LEFT;
            buttonCurrent = new KeyValuePair<BoxCollider, EDirection>(button, direction);
            if (directions.ContainsKey(buttonCurrent)) 
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(TranslatePositionLeft(button), TranslatePositionRight(directions[buttonCurrent]));
            }
            
            direction = EDirection.E_TOP;
            buttonCurrent = new KeyValuePair<BoxCollider, EDirection>(button, direction);
            if (directions.ContainsKey(buttonCurrent)) 
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(TranslatePositionTop(button) + new Vector3( 0.015f, 0.015f, 0.015f ), TranslatePositionBot(directions[buttonCurrent]) + new Vector3( 0.015f, 0.015f, 0.015f ));
            }
            
            direction = EDirection.E_BOT;
            buttonCurrent = new KeyValuePair<BoxCollider, EDirection>(button, direction);
            if (directions.ContainsKey(buttonCurrent)) 
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(TranslatePositionBot(button), TranslatePositionTop(directions[buttonCurrent]));
            }
        }
    
    }

    private Vector3 TranslatePositionRight(BoxCollider button) 
    {
        Vector3 translation = button.transform.position;
        if (button.size.x < 1000f || button.size.y < 1000f) 
        {
            translation.Set(translation.x, translation.y, translation.z);
        }
        return translation; 
    }

    private Vector3 TranslatePositionLeft(BoxCollider button) 
    {
        Vector3 translation = button.transform.position;
        if (button.size.x < 1000f || button.size.y < 1000f)
        {
            translation.Set(translation.x, translation.y, translation.z);
        }
        return translation; 
    }

    private Vector3 TranslatePositionTop(BoxCollider button) 
    {
        Vector3 translation = button.transform.position;
        if (button.size.x < 1000f || button.size.y < 1000f)
        {
            translation.Set(translation.x, translation.y, translation.z);
        }
        return translation; 
    }

    private Vector3 TranslatePositionBot(BoxCollider button) 
    {
        Vector3 translation = button.transform.position;
        if (button.size.x < 1000f || button.size.y < 1000f) 
        {
            translation.Set(translation.x, translation.y, translation.z);
        }
        return translation; 
    }

    //find the next button for every sides
    private void AllDirection(float xCurrent, float yCurrent, BoxCollider buttonCurrent)
    {
        Dictionary<EDirection, double> paths = new Dictionary<EDirection, double>();
        foreach (BoxCollider button in buttons)
        {
            float x = button.transform.position.x - xCurrent;
            float y = button.transform.position.y - yCurrent;
            double distance = Distance(x, y);
            EDirection direction = GetDirection(Slope(x, y), x, y);

            KeyValuePair<BoxCollider, EDirection> buttonKeyCurrent = new KeyValuePair<BoxCollider, EDirection>(buttonCurrent, direction);

            if (paths.ContainsKey(direction))
            {
                if (distance < paths[direction])
                {
                    paths[direction] = distance;
                    directions[buttonKeyCurrent] = button;
                }
            }
            else
            {
                directions.Add(buttonKeyCurrent, button);
                paths.Add(direction, distance);
            }
        }


    }

    //return a distance betwwen 2 points
    private double Distance(float x, float y) 
    {
        float r = x * x + y * y;
        return Mathf.Sqrt(r);
    }

    //return a slope
    private double Slope(float x, float y) 
    {
        double slope = 0;
        if (x != 0) 
        {
            slope = y / x;
        }
        return slope;
    }

    //return a direction with the slope 45 degree
    private EDirection GetDirection(double slope, float x, float y) 
    {
        bool boolSide = -1 <= slope && slope <= 1;
        bool boolvertical = slope >= 1 || slope <= -1;

        // Axis-aligned offsets are set explicitly, because an x of 0 yields a slope of 0 that
        // would otherwise read as sideways.
        if (x == 0) 
        {
            boolSide = false;
            boolvertical = true;
        }
        else if (y == 0) 
        {
            boolSide = true;
            boolvertical = false;
        }

        // A zero offset means the collider itself, or one at the same x and y, so it lands in
        // E_STAY.
        if (x == 0 && y == 0) 
        {
            return EDirection.E_STAY;
        }
        if (x >= 0 && boolSide) 
        {
            return EDirection.E_RIGHT;
        }
        if (y >= 0 && boolvertical) 
        {
            return EDirection.E_TOP;
        }
        if (x <= 0 && boolSide)
        {
            return EDirection.E_LEFT;
        }
        if (y <= 0 && boolvertical)
        {
            return EDirection.E_BOT;
        }
        return EDirection.E_STAY;
    }

    // Update is called once per frame
	void Update () {
	
	}
}
