/*
 * Raises tap-down and tap-up events for subscribers; nothing happens when none are attached.
 */
using UnityEngine;

public class Hud : MonoBehaviour
{
  public delegate void OnAction();

  public event OnAction HandleTap;
  public event OnAction HandleTapUp;

  public void FireTap()
  {
    if (HandleTap != null)
      HandleTap();
  }

  public void FireTapUp()
  {
    if (HandleTapUp != null)
      HandleTapUp();
  }
}
