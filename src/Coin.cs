/*
 * Spins the child named Vis one full turn per second about its local y axis. It hides Vis when the
 * Trigger child's TriggerType raises HandleHit and shows it again whenever the coin is enabled.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    Transform mVisTransform;

    void Awake()
    {
        mVisTransform = transform.Find("Vis");
        transform.Find("Trigger").GetComponent<TriggerType>().HandleHit += OnTriggerHit;
    }
    void OnEnable()
    {
        mVisTransform.gameObject.SetActive(true);
    }
    void OnTriggerHit()
    {
        mVisTransform.gameObject.SetActive(false);
    }
    void Update()
    {
        mVisTransform.Rotate(0, 360 * Time.deltaTime, 0);
    }
}
