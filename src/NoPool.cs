/*
 * Keeps reusable instances of prefabs loaded from a Resources folder, keyed by prefab name. Init
 * fills three tables with one entry per name: the prefab, a list of inactive instances and a list
 * of active ones. It also pre-creates mInstanceCount copies of each prefab that carries a
 * NoPoolInstance. GetGameObject takes the first inactive instance, or creates one, and moves it to
 * the active list. NoPoolInstance.ReturnToPool calls back into OnInstanceReturned, which
 * deactivates the instance and moves it back. Init must run before any lookup, either from Awake
 * or by a caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoPool : MonoBehaviour 
{
	public string mResourceDir = "";

	private Hashtable mPrefabsTable;
	private Hashtable mInactiveTable;
	private Hashtable mActiveTable;

    private void Awake()
	{
		mPrefabsTable = new Hashtable ();
		mActiveTable = new Hashtable ();
		mInactiveTable = new Hashtable ();

		// With an empty mResourceDir the tables stay empty until a caller runs Init, so every
		// GetGameObject fails until then.
		if (mResourceDir != "")
		{
			Init (mResourceDir);
		}
	}

	/// <summary>
	/// The returned object is not activated here, since pooled instances are inactive, so the
	/// caller has to call SetActive(true) itself.
	/// </summary>
	public GameObject GetGameObject( string inPrefabName, bool inIsBuildNewOnNull = true )
	{
		if (inPrefabName == null || inPrefabName == "" || !mPrefabsTable.ContainsKey(inPrefabName)) 
		{
			if( inPrefabName == null || inPrefabName == "" )
			{
				inPrefabName = "inPrefabNameIsNullOrBlank";
			}
			Debug.LogError ("NoPool: no prefab with the name " + inPrefabName + " exists!");
			return null;
		}

		GameObject clone = null;

		List<NoPoolInstance> inactiveList = mInactiveTable [inPrefabName] as List<NoPoolInstance>;
		Object prefab = mPrefabsTable [inPrefabName] as Object;

		if( inactiveList.Count > 0 )
		{
			clone = inactiveList[0].gameObject;
		}

		if (clone == null)
		{
			if (inIsBuildNewOnNull)
			{
				// Create puts the new instance on the inactive list, so MoveToActiveList below
				// finds it there and moves it like a reused one.
				clone = Create (prefab);
			} 
			else
			{
				return null;
			}
		}

		MoveToActiveList (clone.GetComponent<NoPoolInstance>(), inPrefabName);

		return clone;
	}

	/// <summary>
	/// A name that was never loaded counts as zero.
	/// </summary>
	public int GetActiveCount( string inPrefabName )
	{
		if (mActiveTable.ContainsKey (inPrefabName))
		{
			return (mActiveTable [inPrefabName] as List<NoPoolInstance>).Count;
		}
		return 0;
	}

	public GameObject GetActiveGameObject( int inIndex, string inPrefabName )
	{
		if (mActiveTable.ContainsKey (inPrefabName)) 
		{
			List<NoPoolInstance> list = mActiveTable [inPrefabName] as List<NoPoolInstance>;

			if( inIndex < list.Count )
			{
				return list[inIndex].gameObject;
			}
			else
			{
				return null;
			}
		} 
		else
		{
			return null;
		}
	}

	public List<string> GetPrefabNames()
	{
		List<string> results = new List<string> ();

		foreach (DictionaryEntry entry in mPrefabsTable) 
		{
			Object prefab = entry.Value as Object;
			results.Add (prefab.name);
		}

		return results;
	}

	public void Init( string inResourceDir )
	{
		Object[] prefabs = Resources.LoadAll (inResourceDir);

		for (int i = 0; i < prefabs.Length; i++) 
		{
			// Hashtable.Add throws on a duplicate key, so two assets with the same name, or a
			// second Init with the same folder, stops here.
			mPrefabsTable.Add (prefabs [i].name, prefabs [i]);
			mInactiveTable.Add (prefabs [i].name, new List<NoPoolInstance> ());
			mActiveTable.Add (prefabs [i].name, new List<NoPoolInstance> ());
		}

		for (int i = 0; i < prefabs.Length; i++) 
		{
			NoPoolInstance inst = (prefabs [i] as GameObject).GetComponent<NoPoolInstance> ();

			if (inst != null) 
			{
				for (int c = 0; c < inst.mInstanceCount; c++) 
				{
					Create (prefabs [i]);
				}
			}
		}
	}

	private GameObject Create( Object prefab )
	{
		GameObject clone = Instantiate (prefab) as GameObject;
		// Naming the clone after the prefab drops Unity's "(Clone)" suffix, so clone names match
		// the table keys and GetPrefabNames.
		clone.name = prefab.name;
		clone.SetActive (false);

		NoPoolInstance inst = clone.GetComponent<NoPoolInstance> () ;
		List<NoPoolInstance> list = mInactiveTable[prefab.name] as List<NoPoolInstance>;

		if (inst == null)
		{
			inst = clone.AddComponent<NoPoolInstance> ();
		}

		inst.key = prefab.name;
		// ReturnToPool on the instance now reaches OnInstanceReturned with this prefab name as the
		// key.
		inst.HandleReturnToPool += OnInstanceReturned;
		list.Add (inst);

		return clone;
	}

	private void MoveToActiveList( NoPoolInstance inInstance, string inKey )
	{
		List<NoPoolInstance> inactive = mInactiveTable [inKey] as List<NoPoolInstance>;
		List<NoPoolInstance> active = mActiveTable [inKey] as List<NoPoolInstance>;

		for (int i = 0; i < inactive.Count; i++) 
		{
			if (inactive [i] == inInstance) 
			{
				active.Add (inactive[i]);
				inactive.RemoveAt (i);
				break;
			}
		}
	}

	private void OnInstanceReturned( NoPoolInstance inInstance, string inKey )
	{
		List<NoPoolInstance> inactive = mInactiveTable [inKey] as List<NoPoolInstance>;
		List<NoPoolInstance> active = mActiveTable [inKey] as List<NoPoolInstance>;

		// Deactivates before moving the instance to the inactive list, so objects there are always
		// inactive when handed out again.
		if (inInstance.gameObject.activeInHierarchy) 
		{
			inInstance.gameObject.SetActive (false);
		}

		for (int i = 0; i < active.Count; i++) 
		{
			if (active [i] == inInstance) 
			{
				inactive.Add (active[i]);
				active.RemoveAt (i);
				break;
			}
		}
	}
}
