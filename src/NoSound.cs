/*
 * Plays sounds by name over the AudioSources found in the scene when it wakes, and exposes a
 * static instance for global access. Awake builds a source list, a name-to-index dictionary and a
 * Transform array that share indexes, and AddAudioSource extends all three together. Play calls
 * first pass the key through GetRandomAudioSource, which can swap it for one of several configured
 * names. They then check the global mute flag and the name before PlayAudio starts the source.
 * Mute and UnMute without a name toggle that flag, while the named overloads set one source's mute
 * property.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NoSound : MonoBehaviour
{
    /// <summary>
    /// Groups several source names under one key, so playing the key plays one of them at random.
    /// mLastIndex remembers the last pick so a non-repeatable definition never plays the same name
    /// twice in a row.
    /// </summary>
    [System.Serializable]
    public class RandomSourceDefinition
    {
        public string mKey = "Key";

        public bool mIsRepeatable = false;
        public string[] mAudioSourceNames;

        [HideInInspector]
        public int mLastIndex = -1;
    }


    public static NoSound sInstance;

    [SerializeField]
    private bool mIsDebugLog = false;

    [SerializeField]
    private RandomSourceDefinition[] mRandomSourceDefinitions;

    /// <summary>
    /// Holds the random keys only for a quick membership test before the linear search over
    /// definitions.
    /// </summary>
    private Hashtable mRandomSourceKeys;

    private List<AudioSource> mAudioSources;
    private Dictionary<string, int> mAudioSourceIndexes;
    private Transform[] mTransforms;
    /// <summary>
    /// Static, so the global mute is shared by every NoSound and survives scene changes.
    /// </summary>
    private static bool sIsMute = false;


    //================================================================================
    // Accesssor
    //================================================================================


    public string[] audioSourceNames
    {
        get
        {
            string[] names = new string[mAudioSources.Count];
            for( int i = 0; i < mAudioSources.Count; i++ )
            {
                names[i] = mAudioSources[i].name;
            }
            return names;
        }
    }


    //================================================================================
    // Lifecycle
    //================================================================================

    private void Awake()
    {
        // The last NoSound to wake becomes sInstance.
        sInstance = this;

        // FindObjectsOfType only returns sources on active objects, so sources that appear later
        // must be registered through AddAudioSource.
        AudioSource[] sourceArray = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

        mAudioSources = new List<AudioSource>();
        for( int i = 0; i < sourceArray.Length; i++ )
        {
            mAudioSources.Add( sourceArray[i] );
        }

        mAudioSourceIndexes = new Dictionary<string, int>();
        for (int i = 0; i < mAudioSources.Count; i++)
        {
            // Dictionary.Add throws on a duplicate name, so every AudioSource's GameObject name
            // must be unique; the same holds for random keys below.
            mAudioSourceIndexes.Add(mAudioSources[i].name, i);
        }

        mTransforms = new Transform[mAudioSources.Count];
        for (int i = 0; i < mAudioSources.Count; i++)
        {
            mTransforms[i] = mAudioSources[i].transform;
        }

        mRandomSourceKeys = new Hashtable();
        for (int i = 0; i < mRandomSourceDefinitions.Length; i++)
        {
            mRandomSourceKeys.Add(mRandomSourceDefinitions[i].mKey, true);
        }
    }



    //================================================================================
    // Open
    //================================================================================

    public void AddAudioSource( AudioSource inSource )
    {
        mAudioSources.Add( inSource );
        mAudioSourceIndexes.Add( inSource.name, mAudioSources.Count - 1 );
        // Grows the array so the new transform sits at the same index as its source in
        // mAudioSources.
        System.Array.Resize( ref mTransforms, mAudioSources.Count );
        mTransforms[mAudioSources.Count - 1] = inSource.transform;
    }

    public Transform GetTransform( string inAudioSourceName )
    {
        if( !mAudioSourceIndexes.ContainsKey( inAudioSourceName ) )
        {
            return null;
        }

        int i = mAudioSourceIndexes[inAudioSourceName];

        return mTransforms[i];
    }

    public AudioSource GetAudioSource( string inAudioSourceName )
    {
        if (!mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return null;
        }

        int i = mAudioSourceIndexes[inAudioSourceName];

        return mAudioSources[i];
    }


	/// <summary>
	/// Returns inKey unchanged when it is not a random key or when its definition lists fewer than
	/// two names.
	/// </summary>
	private string GetRandomAudioSource( string inKey )
	{
        if( !mRandomSourceKeys.Contains( inKey ) )
        {
			return inKey;
        }

		for( int i = 0; i < mRandomSourceDefinitions.Length; i++ )
		{
			if (inKey == mRandomSourceDefinitions[i].mKey)
			{
				if( mRandomSourceDefinitions[i].mAudioSourceNames.Length < 2 )
				{
					Debug.LogWarning( "NoSound: RandomAudioSourceDefinition " + mRandomSourceDefinitions[i].mKey + " needs 2 or more sources" );
				}
				else
				{
					if( mRandomSourceDefinitions[i].mIsRepeatable )
					{
						// Repeatable picks do not update mLastIndex.
						return mRandomSourceDefinitions[i].mAudioSourceNames[ Random.Range(0, mRandomSourceDefinitions[i].mAudioSourceNames.Length) ];
					}
					else
					{
						// Example: with three names and mLastIndex 1, indexes is {0, 2}.
						// mLastIndex starts at -1, so the first pick can be any index.
						List<int> indexes = new List<int>();

						for( int s = 0; s < mRandomSourceDefinitions[i].mAudioSourceNames.Length; s++ )
						{
							if( s != mRandomSourceDefinitions[i].mLastIndex )
							{
								indexes.Add( s );
							}
						}

						int index = indexes[ Random.Range(0, indexes.Count) ];

						mRandomSourceDefinitions[i].mLastIndex = index;

						return mRandomSourceDefinitions[i].mAudioSourceNames[index];
					}
				}
			}

		}
		return inKey;
	}

	/// <summary>
	/// Stops every source playing now, and later Play calls return early until UnMute clears the
	/// flag.
	/// </summary>
	public void Mute()
    {
		sIsMute = true;

		foreach( AudioSource source in mAudioSources )
        {
            if (source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// Unlike Mute(), this sets AudioSource.mute, so the source keeps playing silently. It ignores
    /// sIsMute.
    /// </summary>
    public void Mute( string inAudioSourceName )
    {
        if (!mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return;
        }

        int i = mAudioSourceIndexes[inAudioSourceName];

        mAudioSources[i].mute = true;
    }

    /// <summary>
    /// Returns without doing anything when muted or when the name is unknown, and logs which case
    /// applied if mIsDebugLog is set.
    /// </summary>
    public void Pause( string inAudioSourceName )
	{
		if (sIsMute || !mAudioSourceIndexes.ContainsKey(inAudioSourceName)) 
		{
			if (mIsDebugLog) 
			{
				if (sIsMute) 
				{
					Debug.Log ("NoSound: sIsMute");
				} 
				else 
				{
					Debug.Log( "NoSound: AudioSource " + inAudioSourceName + " Not Found" );
				}
			}

			return;
		}

		if (mIsDebugLog)
		{
			Debug.Log("NoSound:Play:" + inAudioSourceName);
		}

		int index = mAudioSourceIndexes [inAudioSourceName];
		AudioSource source = mAudioSources [index];

		if (source.isPlaying)
		{
			source.Pause();
		}

	}
    /// <summary>
    /// Callers must check the name first, because the dictionary indexer throws for unknown names.
    /// A source that is already playing is left running, not restarted.
    /// </summary>
    void PlayAudio(string inAudioSourceName)
    {
        if (mIsDebugLog)
        {
            Debug.Log("NoSound:Play:" + inAudioSourceName);
        }

        int index = mAudioSourceIndexes[inAudioSourceName];
        AudioSource source = mAudioSources[index];

        if (!source.isPlaying)
        {
            source.Play();
        }
    }

    public void Play( string inAudioSourceName )
    {
		inAudioSourceName = GetRandomAudioSource( inAudioSourceName );

		if (sIsMute || !mAudioSourceIndexes.ContainsKey(inAudioSourceName)) 
		{
			return;
		}

		PlayAudio (inAudioSourceName);
	}

	public void Play( string inAudioSourceName, float inPitch )
	{
        inAudioSourceName = GetRandomAudioSource( inAudioSourceName );

		if (sIsMute || !mAudioSourceIndexes.ContainsKey(inAudioSourceName)) 
		{
			return;
		}

		int index = mAudioSourceIndexes [inAudioSourceName];
		// Pitch changes even if the source is already playing, in which case PlayAudio leaves it
		// running at the new pitch.
		mAudioSources [index].pitch = inPitch;

		PlayAudio (inAudioSourceName);
    }

    public void Play(string inAudioSourceName, Vector3 inPos)
    {
        inAudioSourceName = GetRandomAudioSource( inAudioSourceName );

        if (sIsMute || !mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return;
        }

        int index = mAudioSourceIndexes[inAudioSourceName];
        // Moves the shared transform before playing, so positional sound comes from inPos.
        mTransforms[index].position = inPos;

        PlayAudio(inAudioSourceName);
    }

    public void Play(string inAudioSourceName, Vector3 inPos, float inPitch)
    {
        inAudioSourceName = GetRandomAudioSource( inAudioSourceName );

        if (sIsMute || !mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return;
        }

        int index = mAudioSourceIndexes[inAudioSourceName];
        mTransforms[index].position = inPos;
        mAudioSources[index].pitch = inPitch;

        PlayAudio(inAudioSourceName);
    }

    public void SetVolume( string inAudioSourceName, float inVolume )
    {
        if (!mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return;
        }

        int index = mAudioSourceIndexes[inAudioSourceName];
        mAudioSources[index].volume = inVolume;
    }

    /// <summary>
    /// Stop and Pitch skip the lookup check, so an unknown name throws KeyNotFoundException. They
    /// also take names directly, with no random-key mapping.
    /// </summary>
    public void Stop( string inAudioSourceName )
    {
        int index = mAudioSourceIndexes[inAudioSourceName];
        AudioSource source = mAudioSources[index];

        if (source.isPlaying)
        {
            source.Stop();
        }
    }

    public void Pitch( string inAudioSourceName, float inPitch )
    {
        int index = mAudioSourceIndexes[inAudioSourceName];
        mAudioSources[index].pitch = inPitch;
    }

    /// <summary>
    /// Only clears the flag, so sources stopped by Mute stay stopped until played again.
    /// </summary>
    public void UnMute()
    {
		sIsMute = false;
    }

    public void UnMute( string inAudioSourceName )
    {
        if (!mAudioSourceIndexes.ContainsKey(inAudioSourceName))
        {
            return;
        }

        int i = mAudioSourceIndexes[inAudioSourceName];

        mAudioSources[i].mute = false;
    }
}
