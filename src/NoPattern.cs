/*
 * Stores a grid of type indexes per row and column, and maps a cell to a display name through a
 * name table that subclasses can override.
 */
using UnityEngine;

public class NoPattern : MonoBehaviour 
{
	[System.Serializable]
	public struct Row
	{
		[SerializeField] public int[] mTypeIndexes;
	}

	[HideInInspector] public int mColumns = 1;
	[HideInInspector][SerializeField] public Row[] mRows;

	public virtual string[] GetTypeNames()
	{
		return new string[]{" ", "Prefab0", "Prefab1"};
	}

	public virtual Color[] GetTypeColors()
	{
		return new Color[]{Color.white, Color.white, Color.white};
	}

	public string GetTypeName(int inRow, int inColumn)
	{
		// Each stored index selects an entry in GetTypeNames, so index 0 maps to the blank name;
		// out-of-range rows, columns or indexes throw.
		return GetTypeNames()[mRows[inRow].mTypeIndexes[inColumn]];
	}
}
