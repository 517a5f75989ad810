/*
 * Tracks one grass tile's life and earnings and drives its look while it is mowed. SetGrassData
 * must run first: it fills current and full life and the earnings value, hides the rhizome and
 * builds the cut particle. Cut is called each frame the blade covers the tile and returns the
 * remaining life as a percentage. The caller chooses when to call CutDown, which swaps the grass
 * for the rhizome and plays the burst. Reset restores full life and the uncut look.
 */
using System;
using UnityEngine;

public class ManualGrassSquare : MonoBehaviour
{
	public GameObject Grass;
	public GameObject GrassRhizome;
	private BigNumber allLife;
	private BigNumber grassesLife;
	private BigNumber earning;
	public jalriNor.Excel.Grass GrassData;
	public GameObject Particle;
	private ParticleSystem particle;
	public bool isNew = true;

	public void OnEnable()
	{
	}

	public void SetGrassData(jalriNor.Excel.Grass data, int lv)
	{
		GrassData = data;
		this.Grass.layer = 8;
		this.grassesLife = new BigNumber();
		this.grassesLife.SetNumber(this.GrassData.grass_hp, this.GrassData.hp_unit);
		this.allLife = new BigNumber(this.grassesLife);
		this.earning = new BigNumber();
		this.earning.SetNumber(this.GrassData.grass_earnings, this.GrassData.earnings_unit);
		this.GrassRhizome.transform.localEulerAngles = new Vector3(this.GrassRhizome.transform.localEulerAngles.x, UnityEngine.Random.Range(0, 360), this.GrassRhizome.transform.localEulerAngles.z);
		
		this.GrassRhizome.SetActive(false);
		// The effect is built only on the first call, so later calls with another lv keep the
		// first level's particle.
		if (this.particle == null)
		{
			GameObject original = Resources.Load("Prefab/Particle/GrassParticle/Eff_grass" + lv) as GameObject;
			GameObject particleObject = UnityEngine.Object.Instantiate(original) as GameObject;
			this.particle = particleObject.GetComponent<ParticleSystem>();
			particleObject.transform.parent = base.transform;
			particleObject.transform.localPosition = new Vector3(0f, 0.75f, 0f);
			this.particle.gameObject.SetActive(false);
		}
	}

	public int Cut(ManualShuriken shuriken)
	{
		BigNumber damage = shuriken.Damage;
		// Damage is scaled by frame time, so life drains per second spent over the tile. For
		// example, 50 damage with 0.02 s frames removes 1 per frame, and 99 of 100 life left
		// returns 99; the int cast truncates the percentage.
		this.grassesLife.Minus(BigNumber.Times(damage, Time.deltaTime));
		this.Grass.transform.localRotation = Quaternion.Euler(UnityEngine.Random.Range(-1f, 1f) * 5f, 0f, UnityEngine.Random.Range(-1f, 1f) * 5f);
		return (int)(BigNumber.Division(this.grassesLife, this.allLife).TryGetDouble() * 100.0);
	}

	public void CutDown()
	{
		this.Grass.SetActiveRecursively(false);
		this.particle.gameObject.SetActive(true);
		this.particle.Play(true);
		this.GrassRhizome.SetActive(true);
	}

	public void Reset()
	{
		// Needs SetGrassData to have run, since it copies the stored full life and uses the built
		// particle.
		this.grassesLife.SetNumber(this.allLife);
		this.Grass.SetActiveRecursively(true);
		this.particle.gameObject.SetActive(false);
		this.GrassRhizome.SetActive(false);
	}
}
