/*
 * On Android only, registers with the NoInputKey singleton so that pressing Escape, the back
 * button, quits the application.
 */
using UnityEngine;

public class NoPlatformExit : MonoBehaviour 
{
	private void Awake()
	{
		if(Application.platform == RuntimePlatform.Android)
			NoInputKey.Instance().AddEvent(KeyCode.Escape, NoInputKey.Type.kDown, OnEscapeKey);
	} 

	private void OnEscapeKey()
	{	
		Application.Quit();
	}
}
