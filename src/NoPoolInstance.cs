/*
 * Marks an object as belonging to a pool. It stores the pool key and, through HandleReturnToPool,
 * passes itself and that key to any subscribers when ReturnToPool is called. mInstanceCount, read
 * from the prefab, sets how many copies NoPool pre-creates.
 */
using UnityEngine;

public class NoPoolInstance : MonoBehaviour
{
	public int mInstanceCount = 0;

	private string mKey = "";

	public delegate void OnObjectString( NoPoolInstance inNoPoolInstance, string inKey );
	public event OnObjectString HandleReturnToPool;

    //================================================================================
    // Accessor
    //================================================================================

    public string key
    {
        get
        {
            return mKey;
        }
        set
        {
            mKey = value;
        }

    }

	//================================================================================
	// Open
	//================================================================================

    public void ReturnToPool()
    {
        if (HandleReturnToPool != null)
        {
            HandleReturnToPool(this, mKey);
        }
    }
}
