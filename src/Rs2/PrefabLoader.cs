/*
 * Instantiates each assigned prefab as a child of this object during Awake.
 */
namespace Rs2
{
using UnityEngine;

public class PrefabLoader : MonoBehaviour
{
	public GameObject[] prefabs;
	
	void Awake()
	{
		loadPrefabs();
	}

	void loadPrefabs()
	{
		for(int i = 0; i < prefabs.Length; i++)
		{
			GameObject prefab = prefabs[i];

			NGUITools.AddChild(this.gameObject, prefab);
		}
	}
}
}
