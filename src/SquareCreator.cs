/*
 * Instantiates a square board prefab for a given side length, choosing among seven prefabs through
 * a lookup table.
 */
using UnityEngine;

public class SquareCreator
{
	/// <summary>
	/// Indexed by side - 1, so side must be 1 to 12. Sides 1 to 6 share Square6, and side 9 reads
	/// entry 8, which is 3, giving Square9.
	/// </summary>
	int[] PrefabIndex = new int[] {0, 0, 0,0,0,0, 1, 2, 3, 4, 5, 6};
	private GameObject[] squarePrefab;

	public SquareCreator ()
	{
		squarePrefab = new GameObject[7];
		squarePrefab [0] = Resources.Load ("Prefab/Square/Square6") as GameObject;
		squarePrefab [1] = Resources.Load ("Prefab/Square/Square7") as GameObject;
		squarePrefab [2] = Resources.Load ("Prefab/Square/Square8") as GameObject;
		squarePrefab [3] = Resources.Load ("Prefab/Square/Square9") as GameObject;
		squarePrefab [4] = Resources.Load ("Prefab/Square/Square10") as GameObject;
		squarePrefab [5] = Resources.Load ("Prefab/Square/Square11") as GameObject;
		squarePrefab [6] = Resources.Load ("Prefab/Square/Square12") as GameObject;
	}

	public GameObject CreateSquare (int side)
	{
		return GameObject.Instantiate (squarePrefab[PrefabIndex[side - 1]]) as GameObject;
	}
}
