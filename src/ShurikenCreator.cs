/*
 * Loads one prefab per level up to GameParameter.MaxShurikenLV. It then builds shuriken objects
 * from them, attaching a component filled with that level's DataHelper record.
 */
using UnityEngine;
/// <summary>
/// 可视化太阳蛤 创造者
/// </summary>
public class ShurikenCreator
{
	private GameObject[] ShurikenPrefab;

	public ShurikenCreator ()
	{
		ShurikenPrefab = new GameObject[GameParameter.MaxShurikenLV];
		for (int i = 0; i < GameParameter.MaxShurikenLV; i++) {
			ShurikenPrefab [i] = Resources.Load ("Prefab/Shuriken/Shuriken_"+ (i + 1)) as GameObject;
		}
	}

	/// <summary>
	/// 创建可视化太阳蛤
	/// </summary>
	/// <param name="level">等级</param>
	/// <param name="index">位置</param>
	/// <returns>游戏对象</returns>
	public GameObject CreateShuriken (int level,int index)
	{
		// level is 1-based and must lie between 1 and MaxShurikenLV; level 1 uses entry 0.
		GameObject Shuriken = GameObject.Instantiate (ShurikenPrefab [level - 1]) as GameObject;
		Shuriken shuriken = Shuriken.AddComponent<Shuriken>();
		jalriNor.Excel.ItemInfo item_il = DataHelper.Instance.FindShuriken(level);
		shuriken.SetProperty(item_il);
		shuriken.Location = index;
		return Shuriken;
	}

	public ManualShuriken CreateMiniGameShuriken(int level)
	{
		// Like CreateShuriken, but it attaches ManualShuriken, sets no location and returns the
		// component.
		GameObject Shuriken = GameObject.Instantiate(ShurikenPrefab[level - 1]) as GameObject;
		ManualShuriken shuriken = Shuriken.AddComponent<ManualShuriken>();
		jalriNor.Excel.ItemInfo item_il = DataHelper.Instance.FindShuriken(level);
		shuriken.SetProperty(item_il);
		return shuriken;
	}
		
}
