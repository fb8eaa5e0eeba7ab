/*
 * Records and plays back rotation keyframes for a set of control transforms. Keys are kept sorted
 * by mT. AddKey captures the current control rotations at the current mT. When not recording,
 * FixedUpdate slerps every control between the two keys around mT. SaveKeys writes the animation
 * as JSON text. Awake reads the assigned text assets back and makes the first file the active key
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoPhysicsJointAnimation : MonoBehaviour 
{
	[System.Serializable]
	public class NoJointAnimationKey
	{
		public float mT;
		public Quaternion[] mRotations;

		public NoJointAnimationKey(int inControllerCount)
		{
			mRotations = new Quaternion[inControllerCount];
		}
	}

	public bool mIsRecording;
	[Range(0,1)] public float mT;
	public Transform[] mControls;
	public TextAsset[] mAnimationFiles;
	public string mDir = "Animations/";
	public string mName = "Test.txt";
	[SerializeField] private List<NoJointAnimationKey> mKeys;
	public List<List<NoJointAnimationKey>> mAnimationFileKeys; 

	private void Awake()
	{
		// The extension is appended only when ".txt" appears nowhere in the name, so
		// "Test.txt.bak" is left unchanged.
		if(!mName.Contains(".txt"))
			mName += ".txt";

		char[] c = mDir.ToCharArray();
		if(c[c.Length-1] != '/')
			mDir += "/";

		mAnimationFileKeys = new List<List<NoJointAnimationKey>>();
		for(int i = 0; i < mAnimationFiles.Length; i++)
		{
			if(mAnimationFiles[i] != null)
				mAnimationFileKeys.Add(LoadKeys(mAnimationFiles[i]));
		}

		// If at least one file loaded, this replaces mKeys with that file's keys; otherwise mKeys
		// keeps its serialized value.
		LoadAnimation(0);
	}

	[ContextMenu("AddKey")]
	public void AddKey()
	{
		if(mKeys == null)
			mKeys = new List<NoJointAnimationKey>();

		// create a new key
		NoJointAnimationKey key = new NoJointAnimationKey(mControls.Length);
		key.mT = mT;
		bool isInserted = false;

		// find a place to insert the key
		if(mKeys.Count == 0)
		{
			mKeys.Add(key);
		}
		else
		{
			for(int i = 0; i < mKeys.Count; i++)
			{
				// T is the same as anohter key, overwrite
				if(mT == mKeys[i].mT)
				{
					isInserted = true;
					// On an equal mT the existing key is reused, so the loop below overwrites its
					// rotations instead of adding a duplicate.
					key = mKeys[i];
					break;
				}
				
				// T is in between keys, insert it here
				if(mT < mKeys[i].mT)
				{
					isInserted = true;
					// Inserting before the first larger mT keeps the list in ascending order; for
					// example, adding 0.5 to keys 0.2 and 0.8 puts it at index 1.
					mKeys.Insert(i, key);
					break;
				}
			}
			
			// T is greater than any other key, add it to the end
			if(!isInserted)
				mKeys.Add(key);
		}

		// apply orientation controls into the key
		for(int i = 0; i < mControls.Length; i++)
		{
			// Stores world rotations, which is also how FixedUpdate assigns them back.
			key.mRotations[i] = mControls[i].rotation;
		}
	}

	public void FixedUpdate()
	{
		if(mIsRecording || mKeys.Count == 0 || mKeys.Count == 0)
			return;

		// no use in lerping with one key
		if(mKeys.Count == 1)
		{
			for(int i = 0; i < mControls.Length; i++)
			{
				mControls[i].rotation = mKeys[0].mRotations[i];
			}
			return;
		}

		// t is after the keys, return the last one
		if(mT >= mKeys[mKeys.Count - 1].mT)
		{
			for(int i = 0; i < mControls.Length; i++)
			{
				mControls[i].rotation = mKeys[mKeys.Count - 1].mRotations[i];
			}
			return;
		}

		// find our keys
		for(int j = 0; j < mKeys.Count - 1; j++)
		{
			// Finds the pair where mKeys[j].mT <= mT < mKeys[j+1].mT. For keys at 0.2 and 0.6 and
			// mT 0.3, the slerp factor is (0.3-0.2)/(0.6-0.2) = 0.25. If mT is below the first
			// key, no pair matches and the controls keep their rotations.
			if(mT >= mKeys[j].mT && mT < mKeys[j+1].mT)
			{
				for(int i = 0; i < mControls.Length; i++)
				{
					mControls[i].rotation = Quaternion.Slerp(mKeys[j].mRotations[i], mKeys[j+1].mRotations[i], (mT - mKeys[j].mT) / (mKeys[j+1].mT - mKeys[j].mT));
				}

				break;
			}
		}
	}

	public void LoadAnimation(int inIndex)
	{
		// Indexes past the loaded files leave the current keys in place.
		if(inIndex >= mAnimationFileKeys.Count)
			return;

		// Stops recording and rewinds, so playback starts at the beginning of the new list.
		mIsRecording = false;
		mT = 0;
		// mKeys now refers to the stored list itself, so later AddKey calls also change that
		// loaded animation in memory.
		mKeys = mAnimationFileKeys[inIndex];
	}

	public List<NoJointAnimationKey> LoadKeys(TextAsset inAnimationFile)
	{
		List<NoJointAnimationKey> keys = new List<NoJointAnimationKey>();
		Hashtable ht = NoFileJSON.JSONDecode(inAnimationFile.text) as Hashtable;
		// The JSON is a flat table: keysCount and controllerCount, then entries such as Key0mT and
		// Key0Rotation0w/x/y/z, the same layout SaveKeys writes.
		int count = int.Parse(ht["keysCount"].ToString());
		int controllerCount = int.Parse(ht["controllerCount"].ToString());
		string s = "";

		mKeys = new List<NoJointAnimationKey>();
		for(int i = 0; i < count; i++)
		{
			s = "Key" + i.ToString();

			NoJointAnimationKey key = new NoJointAnimationKey(controllerCount);
			key.mT = float.Parse(ht[s + "mT"].ToString());

			for(int j = 0; j < key.mRotations.Length; j++)
			{
				s = "Key" + i.ToString() + "Rotation" + j.ToString();

				key.mRotations[j].w = float.Parse(ht[s + "w"].ToString());
				key.mRotations[j].x = float.Parse(ht[s + "x"].ToString());
				key.mRotations[j].y = float.Parse(ht[s + "y"].ToString());
				key.mRotations[j].z = float.Parse(ht[s + "z"].ToString());
			}

			keys.Add(key);
		}

		return keys;
	}

	[ContextMenu("Save")]
	public void SaveKeys()
	{
		string s = "";

		// load all keys into hashtable
		Hashtable ht = new Hashtable();
		ht.Add("keysCount", mKeys.Count);
		ht.Add("controllerCount", mControls.Length);

		// Keys are written in list order, which is already sorted by mT, with one flat entry per
		// value.
		for(int i = 0; i < mKeys.Count; i++)
		{
			s = "Key" + i.ToString();
			ht.Add(s + "mT", mKeys[i].mT); 
			
			for(int j = 0; j < mKeys[i].mRotations.Length; j++)
			{
				s = "Key" + i.ToString() + "Rotation" + j.ToString();
				ht.Add(s + "w", mKeys[i].mRotations[j].w);
				ht.Add(s + "x", mKeys[i].mRotations[j].x);
				ht.Add(s + "y", mKeys[i].mRotations[j].y);
				ht.Add(s + "z", mKeys[i].mRotations[j].z);
			}
		}

		string str = NoFileJSON.JSONEncode(ht);
		NoFile.SaveTextFile(mDir, mName, str, true);
	}
}
