/*
 * Starts loading the scene named "iphone" asynchronously as soon as this object starts.
 */
using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
	private AsyncOperation async;

	private void Start()
	{
		StartCoroutine(loadScene());
	}

	private void Update()
	{
	}

	private IEnumerator loadScene()
	{
		async = Application.LoadLevelAsync("iphone");
		yield return async;
	}
}
