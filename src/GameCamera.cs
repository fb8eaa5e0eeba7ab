/*
 * Camera component whose Awake is empty, so it adds no behaviour at start.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
  private void Awake()
  {
  }
}
