/*
 * Returns this object's name, or, when mRandomInfos has entries, one of their names. The pick
 * comes from passing each mProbability to a NoMathDeck and using the index it returns.
 */
using UnityEngine;

public class NoSceneLocator : MonoBehaviour 
{
    [System.Serializable]
    public class PrefabInfo
    {
		public string mName = "";
        public float mProbability = 1f;//[0,1]
	}

    public PrefabInfo[] mRandomInfos;



	public string GetName()
    {
        if (mRandomInfos.Length == 0)
        {
            return name;
        }
        else
        {
            NoMathDeck deck = new NoMathDeck();

            for (int i = 0; i < mRandomInfos.Length; i++)
            {
                deck.AddCard(mRandomInfos[i].mProbability);
            }

			return mRandomInfos[deck.GetCard(true)].mName;

        }
    }

        
}
