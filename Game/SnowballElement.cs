/*
 * Holds one snowball object set in the inspector, returning it or switching it on and off.
 */
using UnityEngine;

public class SnowballElement : MonoBehaviour
{
    [SerializeField]
    private GameObject _snowball;

    public GameObject GetSnowball()
    {
        return _snowball;
    }

    public void SetSnowballState(bool state)
    {
        _snowball.SetActive(state);
    }
}
