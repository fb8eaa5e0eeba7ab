/*
 * An empty marker component that LevelBuilder looks up on pooled orbit objects.
 */
using UnityEngine;

public class Orbit : MonoBehaviour {
}
