/*
 * Quits the application when the Escape key is released.
 */
using UnityEngine;

public class GameQuit : MonoBehaviour
{
  private void Awake()
  {
    NoInputKey.Instance().AddEvent(KeyCode.Escape, NoInputKey.Type.kUp, OnKey);
  }

  private void OnKey()
  {
    Application.Quit();
  }
}
