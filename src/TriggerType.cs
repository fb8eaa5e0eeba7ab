/*
 * Marks a trigger zone with its kind and lets other code subscribe to hits, which are raised
 * through FireHit.
 */
using UnityEngine;

public class TriggerType : MonoBehaviour
{
    // --- PUBLIC ENUMS ---
    public enum Type {
        kNone,
        kDeath,
        kPoint,
        kCoin
    };

    // --- EVENTS ---
    public delegate void OnAction();
    public event OnAction HandleHit;

    // --- PUBLIC FIELDS ---
    public Type mType;
    
    // --- METHODS ---
    public void FireHit() {
        // The null check skips the call when nothing has subscribed.
        if(HandleHit != null) HandleHit();
    }

}
