/*
 * Listens to the click event of the NoButtonEvents on the same object and opens a store search
 * page through the platform's URL handler on every click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(NoButtonEvents))]
public class NoButtonMoreGames : MonoBehaviour
{
	void Awake()
	{
		GetComponent<NoButtonEvents>().HandlePointerClick += OnClick;
	}
	void OnClick(PointerEventData inT)
	{
		Debug.Log("MoreGamesButton");
		Application.OpenURL("market://search?q=pub:Prisavio");
	}
}
