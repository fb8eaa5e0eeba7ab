/*
 * Holds a public array of NoSpline components on one object.
 */
using UnityEngine;

public class NoSplineCombine : MonoBehaviour
{
    public NoSpline[] mSplines;
}
