/*
 * Runs coroutines for static callers on one persistent MonoBehaviour instance. The instance most
 * recently woken becomes Singleton and survives scene loads. AddTask returns null when there is no
 * live, active instance or when StartCoroutine throws, and it logs the exception.
 */
using System.Collections;
using UnityEngine;

public sealed class CoroutineTaskManager : MonoBehaviour
{
	public enum STATE
	{
		Sleep,
		Wait,
		Run,
	}

	private static CoroutineTaskManager Singleton = null;

	public static Coroutine AddTask(IEnumerator routine)
	{
		try
		{
			// The Unity bool check is false for a destroyed object. activeSelf reads only the
			// GameObject's own active flag.
			if (Singleton && Singleton.gameObject.activeSelf)
			{
				return Singleton.StartCoroutine(routine);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e.StackTrace);
			Debug.LogError(e);
		}
		return null;
	}

	public static void ClearTasks()
	{
		if (Singleton)
		{
			Singleton.StopAllCoroutines();
		}
	}

	public static void RemoveTask(Coroutine co)
	{
		try
		{
			if (Singleton)
			{
				Singleton.StopCoroutine(co);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning(e.StackTrace);
			Debug.LogError(e);
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(this);
		Singleton = this;
	}

	private void OnDestroy()
	{
		// The check stops a destroyed older instance from clearing a newer one's registration.
		if (this == Singleton)
		{
			Singleton = null;
		}
	}
}
