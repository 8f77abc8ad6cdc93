/*
 * Fires the Animator triggers "loadover" or "loadstart" on this object when its public methods are
 * called.
 */
using UnityEngine;

public class loadOver : MonoBehaviour
{
	private Animator overload;

	private void Start()
	{
		// The Animator must sit on this same GameObject and is fetched in Start, so the setters
		// rely on Start having run.
		overload = gameObject.GetComponent<Animator>();
	}

	private void Update()
	{
	}

	public void SetTrigger()
	{
		overload.SetTrigger("loadover");
	}

	public void SetTrigger2()
	{
		overload.SetTrigger("loadstart");
	}
}
