/*
 * Exposes the sphere child whose material Sneeze fades through its _Coefficient value.
 */
using UnityEngine;

public class SneezeWave : MonoBehaviour
{
    #region fields

    [SerializeField]
    private GameObject _sphere;

    #endregion

    #region functions

    public GameObject GetSphere()
    {
        return _sphere;
    }

    #endregion
}
