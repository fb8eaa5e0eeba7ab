/*
 * Shows the score multiplier as text such as x3, updated whenever Game raises a multiplier change.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudMultiplier : MonoBehaviour
{
  private Text mText;

  private void Awake()
  {
    mText = transform.Find("Canvas/MultiplierText").GetComponent<Text>();
    FindObjectOfType<Game>().HandleMultiplierChanged += OnMultiplierChanged;
  }

  private void OnMultiplierChanged(int inT)
  {
    mText.text = "x" + inT.ToString();
  }
}
