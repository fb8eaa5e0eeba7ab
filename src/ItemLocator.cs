/*
 * Marks a spot in a level section where an item should spawn, maps its type to a pool prefab name,
 * and draws a yellow editor marker.
 */
using UnityEngine;

public class ItemLocator : MonoBehaviour {
    public enum Type {
        kCoin,
    }

    public Type mType;

    public string GetPrefabName() {

        switch ( mType ) {
        case Type.kCoin:
            return "Coin";
        }

        return "";
    }

    void OnDrawGizmos() {

        switch ( mType ) {

        case Type.kCoin:

            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere( transform.position, 0.5f );
            break;
        }
    }
}
