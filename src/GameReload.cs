/*
 * Loads the Loader scene when Return is released or when Game raises its reload event.
 */
using UnityEngine;

public class GameReload : MonoBehaviour
{
  private void Awake()
  {
    NoInputKey.Instance().AddEvent(KeyCode.Return, NoInputKey.Type.kUp, OnReload);

    Game lGame = GetComponent<Game>();
    lGame.HandleReload += OnReload;
  }

  private void OnReload()
  {
    NoUtil.LoadScene("Loader");
  }
}
