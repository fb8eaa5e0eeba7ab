/*
 * Holds a spline's editable points and its NoLine, and reports whether any point has changed since
 * the points' flags were last read.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoSpline : MonoBehaviour
{

    [SerializeField]
    List<NoSplinePoint> mPoints;

    [SerializeField]
    NoLine mLine;

    public List<NoSplinePoint> points
    {
        get { return mPoints; }
        set { mPoints = value; }
    }
    public NoLine line
    {
        get { return mLine; }
        set { mLine = value; }
    }
    public bool mIsDebugHandles = true;
    public float mHandleSize = 0.25f;
    /// <summary>
    /// Reads every point's isChanged without stopping early, and each read clears that point's
    /// flag. One call therefore consumes all pending changes, and a second call returns false. A
    /// null or empty list gives false.
    /// </summary>
    public bool isChanged
    {
        get
        {
            bool isChanged = false;

            if (mPoints == null || mPoints.Count == 0)
            {
                return isChanged;
            }

            for (int index = 0; index < mPoints.Count; ++index)
            {
                if (mPoints[index].isChanged)
                {
                    isChanged = true;
                }
            }

            return isChanged;
        }
    }
}
