/*
 * Holds only inspector settings: a path, an enable flag and ignored transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoScenePrefab : MonoBehaviour 
{
    public string mPath = "Resources/";
    public bool mIsPrefabEnabled = false;
    public List<Transform> mIgnore;
}
