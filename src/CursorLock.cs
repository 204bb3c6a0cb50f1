/*
 * Each frame, Update applies the lockCursor flag to the cursor: locked and hidden when true, free
 * and visible when false.
 */
using UnityEngine;

public class CursorLock : MonoBehaviour {

	public bool lockCursor = true;

	private void Awake () {
		SetCursorLock(lockCursor);
	}

	private void Update () {
		if (!lockCursor)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
		else
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
	}

	/// <summary>
	/// Only stores the flag; the cursor itself changes on the next Update.
	/// </summary>
	public void SetCursorLock (bool value)
	{
		lockCursor = value;
	}
}
