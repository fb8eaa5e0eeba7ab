/*
 * A spline control point made of a root transform and two handle transforms, siblings under a
 * shared "Point" object below the spline. UpdateMovement is polled to compare each transform's
 * local state with the last snapshot. It raises a read-once change flag and, while the handles are
 * locked, keeps them on one line through the root at their stored distances. LockHandles snaps
 * both handles onto that line using Handle0's current direction.
 */
using UnityEngine;

[System.Serializable]
public class NoSplinePoint{

    /// <summary>
    /// The lock state, distances and direction are serialized, so the locked line persists with the
    /// spline.
    /// </summary>
    [SerializeField]
    bool mIsHandlesLocked;

    [SerializeField]
    float mHandle0LockDis;

    [SerializeField]
    float mHandle1LockDis;

    [SerializeField]
    Vector3 mLockVector;

    public Transform mRoot;
    public Transform mHandle0;
    public Transform mHandle1;
    public int mLineSteps;

    /// <summary>
    /// A read-once flag: the getter returns true a single time after a change and clears the flag
    /// in the same read.
    /// </summary>
    public bool isChanged
    {
        get
        {
            if (mIsChanged)
            {
                mIsChanged = false;
                return true;
            }

            return false;
        }
        set { mIsChanged = value; }
    }
    public bool isHandlesLocked
    {
        get { return mIsHandlesLocked; }
        // Setting true re-snaps the handles through LockHandles; setting false only clears the
        // flag and leaves the handles where they are.
        set { if (value) LockHandles(); else UnlockHandles(); }
    }



    /// <summary>
    /// Builds the point's GameObjects with Handle0 inHandleDis behind the root along its forward
    /// axis and Handle1 the same distance ahead, then locks them.
    /// </summary>
    public NoSplinePoint(NoSpline inSpline, Vector3 inPos, Quaternion inRot, float inHandleDis = 2.5f, int inLineSteps = 10)
    {
        GameObject aPoint = new GameObject("Point");
        aPoint.transform.parent = inSpline.transform;

        mRoot = new GameObject("Root").transform;
        mHandle0 = new GameObject("Handle0").transform;
        mHandle1 = new GameObject("Handle1").transform;

        mRoot.transform.parent = aPoint.transform;
        mHandle0.transform.parent = aPoint.transform;
        mHandle1.transform.parent = aPoint.transform;

        mRoot.position = inPos;
        mRoot.rotation = inRot;
        mHandle0.position = inPos + inRot * Vector3.forward * -inHandleDis;
        mHandle1.position = inPos + inRot * Vector3.forward * inHandleDis;

        mLineSteps = inLineSteps;

        LockHandles();
    }

    /// <summary>
    /// Keeps both handle distances, takes the direction from root to Handle0, and moves Handle1 to
    /// the opposite side. For example, with the root at the origin, Handle0 at (0,0,-2.5) and
    /// Handle1 at (1,0,2), the distances 2.5 and about 2.24 are kept and Handle1 moves to
    /// (0,0,2.24). Refreshing the local snapshots stops the next UpdateMovement from reading the
    /// snap as a drag.
    /// </summary>
    public void LockHandles()
    {
        mIsHandlesLocked = true;

        mHandle0LockDis = Vector3.Distance(mHandle0.position, mRoot.position);
        mHandle1LockDis = Vector3.Distance(mHandle1.position, mRoot.position);
        mLockVector = Vector3.Normalize(mHandle0.position - mRoot.position);

        mHandle0.position = mRoot.position + mLockVector * mHandle0LockDis;
        mHandle0LastLocalPos = mHandle0.localPosition;

        mHandle1.position = mRoot.position + -mLockVector * mHandle1LockDis;
        mHandle1LastLocalPos = mHandle1.localPosition;
    }

    public void UnlockHandles()
    {
        mIsHandlesLocked = false;
    }

    /// <summary>
    /// An end point faces away from Handle0, and any other point looks at Handle1; both keep the
    /// root's current up as the up hint.
    /// </summary>
    public void UpdateForward(bool inIsEnd)
    {
        if (inIsEnd)
        {
            mRoot.LookAt(mRoot.position + Vector3.Normalize(mRoot.position - mHandle0.position), mRoot.up);
        }
        else
        {
            mRoot.LookAt(mHandle1.position, mRoot.up);
        }
    }

    private bool mIsChanged;
    /// <summary>
    /// These snapshots are private and not serialized, so they start empty. The first
    /// UpdateMovement fills them and therefore reports no change.
    /// </summary>
    private bool mIsInitialLocalInfoSet;

    private Quaternion mRootLastLocalRotation;
    private Vector3 mRootLastLocalPos;

    private Vector3 mHandle0LastLocalPos;
    private Vector3 mHandle1LastLocalPos;

    public void UpdateMovement()
    {
        if (!mIsInitialLocalInfoSet)
        {
            mIsInitialLocalInfoSet = true;
            mRootLastLocalRotation = mRoot.localRotation;
            mRootLastLocalPos = mRoot.localPosition;
            mHandle0LastLocalPos = mHandle0.localPosition;
            mHandle1LastLocalPos = mHandle1.localPosition;
        }

        // The handles are siblings of the root, not children, so they are moved explicitly. When
        // locked they are rebuilt from the stored line and distances; otherwise they are shifted
        // by the root's local delta, in the parent space they share with it.
        if (mRoot.localPosition != mRootLastLocalPos)
        {
            mIsChanged = true;

            if (mIsHandlesLocked)
            {
                mHandle0.position = mRoot.position + mLockVector * mHandle0LockDis;
                mHandle1.position = mRoot.position + mLockVector * -mHandle1LockDis;
            }
            else
            {
                mHandle0.localPosition += mRoot.localPosition - mRootLastLocalPos;
                mHandle1.localPosition += mRoot.localPosition - mRootLastLocalPos;
                mHandle0LastLocalPos = mHandle0.localPosition;
                mHandle1LastLocalPos = mHandle1.localPosition;
            }

            mRootLastLocalPos = mRoot.localPosition;
        }

        // A rotation only raises the flag; the handles are not rotated with the root.
        if (mRoot.localRotation != mRootLastLocalRotation)
        {
            mIsChanged = true;
            mRootLastLocalRotation = mRoot.localRotation;
        }

        // Handle0 was dragged, so its distance is re-measured; when locked, the line follows
        // Handle0 and Handle1 is mirrored at its own distance. Because this block refreshes
        // Handle1's snapshot, Handle0's position wins if both handles moved in the same poll.
        if (mHandle0.localPosition != mHandle0LastLocalPos)
        {
            mIsChanged = true;
            mHandle0LockDis = Vector3.Distance(mHandle0.position, mRoot.position);
            mHandle0LastLocalPos = mHandle0.localPosition;

            // Lock
            if (mIsHandlesLocked)
            {
                mLockVector = Vector3.Normalize(mHandle0.position - mRoot.position);
                mHandle1.position = mRoot.position + -mLockVector * mHandle1LockDis;
                mHandle1LastLocalPos = mHandle1.localPosition;
            }
        }

        // Handle1 was dragged, so the line is reversed from Handle1's direction and Handle0 is
        // kept opposite at its stored distance.
        if (mHandle1.localPosition != mHandle1LastLocalPos)
        {
            mIsChanged = true;
            mHandle1LockDis = Vector3.Distance(mHandle1.position, mRoot.position);
            mHandle1LastLocalPos = mHandle1.localPosition;

            // Lock
            if (mIsHandlesLocked)
            {
                mLockVector = Vector3.Normalize(mRoot.position - mHandle1.position);
                mHandle0.position = mRoot.position + mLockVector * mHandle0LockDis;
                mHandle0LastLocalPos = mHandle0.localPosition;
            }
        }
    }
}
