/*
 * Empty behaviour whose Start and Update methods have no body.
 */
using UnityEngine;

public class CameraHit : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
