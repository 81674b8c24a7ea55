/*
 * Serializable copy of a Vector3's components, used to store vectors in save data.
 */
using System ;

[Serializable]
public class Vector3Serializable
{
public float x;
public float y;
public float z;
}
