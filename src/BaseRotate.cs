/*
 * Spins this object about the world up axis by horizontal mouse drag for as long as the left
 * button stays held after clicking it.
 */
using System.Collections;
using UnityEngine;


public class BaseRotate : MonoBehaviour {

    public Vector3 mousePos;

	private IEnumerator OnMouseDown()
	{
		mousePos = Input.mousePosition;
		while (Input.GetMouseButton(0))
		{
			// Offset is old minus new position, so dragging right gives a negative x and turns the
			// object the negative way, one degree per pixel.
			Vector3 offset = mousePos - Input.mousePosition;
			transform.Rotate(Vector3.up * offset.x, Space.World);
			mousePos = Input.mousePosition;
			yield return null;
		}
	}

}
