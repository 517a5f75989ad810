/*
 * Handles one grass tile that a Shuriken or Cutter wears down. SetGrassData loads hp and earnings
 * from a Grass row, sets layer 8 for standing grass, and lazily builds a cut particle. Each cut
 * coroutine derives a duration from hp divided by damage. Every frame it subtracts damage times
 * deltaTime and slides the cutter toward the tile centre. When life nears zero, DisappearGrass
 * switches the grass to layer 9, spawns a pooled gold effect, hides the grass, plays the particle,
 * adds gold and shows the rhizome.
 */
using UnityEngine;
using System.Collections;

using jalriNor.Excel;
using System.Collections.Generic;

public class GrassSquare : MonoBehaviour {
    public enum RelativeLocation
    {
        left,
        right,
        middle,
        up,
        down

    }

    public static int Health = 20;
    public GameObject Grass;
    public GameObject GrassRhizome;

    /// <summary>
    /// Remaining life. SetGrassData resets it and every cut frame reduces it, so partial damage
    /// carries over between cuts.
    /// </summary>
    private BigNumber grassesLife;
    private BigNumber earning;
    
    public Grass GrassData;

    public GameObject Particle;
    private ParticleSystem particle;
    
    private float grassDisappearTime;

    private int[] up = new int[] { 3, 2, 1, 6, 5, 4, 9, 8, 7 };
    private int[] left = new int[] { 1, 4, 7, 2, 5, 8, 3, 6, 9 };

    /// <summary>
    /// Cut(Shuriken) does nothing unless this is true.
    /// </summary>
    public bool isNew = true;

    /// <summary>
    /// Layer 9 is set by DisappearGrass, and every cut loop ends once it sees it.
    /// </summary>
    private bool IsCutDown { get { return Grass.layer == 9; } }

    public void OnEnable()
    {
    }

    /// <summary>
    /// Layer 8 marks standing grass and is required for the cut sound. The rhizome is hidden with a
    /// random yaw. The particle is built only once: in debug mode the prefab number comes from
    /// DebugGrassLv, otherwise from grass_order.
    /// </summary>
    public void SetGrassData(Grass data)
    {
        GrassData = data;
        Grass.layer = 8;
        grassesLife = new BigNumber();
        grassesLife.SetNumber(GrassData.grass_hp, GrassData.hp_unit);
        earning = new BigNumber();
        earning.SetNumber(GrassData.grass_earnings, GrassData.earnings_unit);

        GrassRhizome.transform.localEulerAngles = new Vector3(GrassRhizome.transform.localEulerAngles.x, Random.Range(0, 360), GrassRhizome.transform.localEulerAngles.z);
        GrassRhizome.SetActive(false);

        if (particle == null) {
            GameObject particlePrefab = null;
            if (SingletonObj<GrassManger>.Instance.Debug) {
                particlePrefab = Resources.Load("Prefab/Particle/GrassParticle/Eff_grass" + SingletonObj<GrassManger>.Instance.DebugGrassLv) as GameObject;
            }
            else {
                particlePrefab = Resources.Load("Prefab/Particle/GrassParticle/Eff_grass" + GrassData.grass_order) as GameObject;
            }
            GameObject p = Instantiate(particlePrefab) as GameObject;
            particle = p.GetComponent<ParticleSystem>();
            p.transform.parent = transform;
            p.transform.localPosition = new Vector3(0, 0.75f, 0f);

            particle.gameObject.SetActive(false);
        }
    }
           
    /// <summary>
    /// Completes at once without cutting when isNew is false.
    /// </summary>
    public IEnumerator Cut(Shuriken shuriken, Grid.NodeItem node)
    {
        RelativeLocation location = checkLocation(shuriken);
        if (isNew) {
            yield return StartCoroutine(NewNewCut(shuriken, location, node));
        }
    }

    /// <summary>
    /// totalTime uses the row's full hp, not the remaining grassesLife. Example: hp 100 and damage
    /// 25 give 4 s, and losing 25×deltaTime per frame also takes about 4 s. An already damaged tile
    /// ends early through the life check instead.
    /// </summary>
    IEnumerator NewNewCut(Shuriken shuriken, RelativeLocation location, Grid.NodeItem node)
    {
        BigNumber shurikenDamge = shuriken.Damage;
        BigNumber life = new BigNumber();
        life.SetNumber(GrassData.grass_hp, GrassData.hp_unit);
        float totalTime = (float)BigNumber.Division(life, shurikenDamge).TryGetDouble();

        float x = shuriken.transform.position.x;
        float y = shuriken.transform.position.y;
        float z = shuriken.transform.position.z;


        float time = 0;
        // When the whole cut fits in one frame, the loop is skipped and life is replaced by a
        // fresh BigNumber without any subtraction.
        if (totalTime > Time.deltaTime) {
            while (time < totalTime) {
                time += Time.deltaTime;

                grassesLife.Minus(BigNumber.Times(shurikenDamge, Time.deltaTime));
                // Jitters the grass up to ±5 degrees around its upright rotation of 270 on x, so
                // it shakes while being cut.
                Grass.transform.localRotation = Quaternion.Euler(270 + Random.Range(-1f, 1f) * 5, 0, Random.Range(-1f, 1f) * 5);

                if (!shuriken.isDestroy) {
                    shuriken.transform.position = new Vector3(Mathf.Lerp(x, transform.position.x, time / totalTime), y, Mathf.Lerp(z, transform.position.z, time / totalTime));
                }
                else {
                    time = totalTime;
                }

                if (IsCutDown) {
                    time = totalTime;
                }

                // Life at or below 0.1 with units equal to 0 counts as cut, so a leftover fraction
                // does not stretch the cut.
                if (grassesLife.number <= 0.1f && grassesLife.units == 0) {
                    time = totalTime;
                }

                yield return null;
            }
        }
        else {
            grassesLife = new BigNumber();
        }

        // One more frame, then the cutter snaps onto the tile centre.
        yield return null;

        if (!shuriken.isDestroy) {
            shuriken.transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }

        if (grassesLife.number <= 0.1f && grassesLife.units == 0) {
            // The sound plays only on the Main view and only while the grass is still on layer 8;
            // sfx_id chooses between the two sounds.
            if (UIMangerBase<UIManger>.Instance.CurrentView == "Main" && Grass.layer == 8) {
                if (GrassData.sfx_id == "fx_rotate") {
                    SingletonObj<SoundManager>.Instance.PlayingSound("rotate");
                }
                else {
                    SingletonObj<SoundManager>.Instance.PlayingSound("rotate2");
                }
            }
            StartCoroutine(DisappearGrass(Grass, node));
        }
    }

    /// <summary>
    /// Unlike the Shuriken overload, this has no isNew check.
    /// </summary>
    public IEnumerator Cut(Cutter cutter, Grid.NodeItem node)
    {
        yield return StartCoroutine(NewNewCut(cutter, node));
    }

    /// <summary>
    /// Same timing, damage and snapping rules as the Shuriken version, driven by the Cutter's
    /// Damage and isDestroy.
    /// </summary>
    IEnumerator NewNewCut(Cutter cutter, Grid.NodeItem node)
    {
        BigNumber shurikenDamge = cutter.Damage;
        BigNumber life = new BigNumber();
        life.SetNumber(GrassData.grass_hp, GrassData.hp_unit);
        float totalTime = (float)BigNumber.Division(life, shurikenDamge).TryGetDouble();

        float x = cutter.transform.position.x;
        float y = cutter.transform.position.y;
        float z = cutter.transform.position.z;


        float time = 0;
        if (totalTime > Time.deltaTime) {
            while (time < totalTime) {
                time += Time.deltaTime;

                grassesLife.Minus(BigNumber.Times(shurikenDamge, Time.deltaTime));
                Grass.transform.localRotation = Quaternion.Euler(270 + Random.Range(-1f, 1f) * 5, 0, Random.Range(-1f, 1f) * 5);

                if (!cutter.isDestroy) {
                    cutter.transform.position = new Vector3(Mathf.Lerp(x, transform.position.x, time / totalTime), y, Mathf.Lerp(z, transform.position.z, time / totalTime));
                }
                else {
                    time = totalTime;
                }

                if (IsCutDown) {
                    time = totalTime;
                }

                if (grassesLife.number <= 0.1f && grassesLife.units == 0) {
                    time = totalTime;
                }

                yield return null;
            }
        }
        else {
            grassesLife = new BigNumber();
        }

        yield return null;

        if (!cutter.isDestroy) {
            cutter.transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }

        if (grassesLife.number <= 0.1f && grassesLife.units == 0) {
            if (UIMangerBase<UIManger>.Instance.CurrentView == "Main" && Grass.layer == 8) {
                if (GrassData.sfx_id == "fx_rotate") {
                    SingletonObj<SoundManager>.Instance.PlayingSound("rotate");
                }
                else {
                    SingletonObj<SoundManager>.Instance.PlayingSound("rotate2");
                }
            }
            StartCoroutine(DisappearGrass(Grass, node));
        }
    }

    /// <summary>
    /// Slides the shuriken to a point 0.5 units off centre on the side named by location, drains
    /// life while the shuriken exists, then slides it to the centre. Here the grass counts as cut
    /// only at life 0 or below with units 0.
    /// </summary>
    IEnumerator NewCut(Shuriken shuriken, RelativeLocation location, Grid.NodeItem node)
    {
        switch (location) {
            case RelativeLocation.left:
                yield return StartCoroutine(MoveShuriken(shuriken, transform.position + new Vector3(-0.5f, 0, 0)));
                break;
            case RelativeLocation.right:
                yield return StartCoroutine(MoveShuriken(shuriken, transform.position + new Vector3(0.5f, 0, 0)));
                break;
            case RelativeLocation.middle:
                yield return StartCoroutine(MoveShuriken(shuriken, transform.position));
                break;
            case RelativeLocation.up:
                yield return StartCoroutine(MoveShuriken(shuriken, transform.position + new Vector3(0f, 0, 0.5f)));
                break;
            case RelativeLocation.down:
                yield return StartCoroutine(MoveShuriken(shuriken, transform.position + new Vector3(0f, 0, -0.5f)));
                break;
            default:
                break;
        }

        while (grassesLife.number > 0 && !shuriken.isDestroy) {
            grassesLife.Minus(BigNumber.Times(shuriken.Damage, Time.deltaTime));
            Grass.transform.localRotation = Quaternion.Euler(270 + Random.Range(-1f, 1f) * 5, 0, Random.Range(-1f, 1f) * 5);
            yield return null;
        }

        if (grassesLife.number <= 0 && grassesLife.units == 0) {
            StartCoroutine(DisappearGrass(Grass, node));
        }

        if (!shuriken.isDestroy) {
            yield return StartCoroutine(MoveShuriken(shuriken, transform.position));
        }
    }

    /// <summary>
    /// The layer guard lets this run once per grass even if two cuts finish together. Layer 9 is
    /// set before the lift, so other cut loops see IsCutDown and end on their next frame.
    /// </summary>
    IEnumerator DisappearGrass(GameObject grass, Grid.NodeItem node)
    {
        if (grass.layer == 9)
            yield break;

        GameObject gold = SingletonObj<PoolManger>.Instance.GrassGoldActionpool.Get();
        gold.transform.position = transform.position + new Vector3(0, 0.5f, 0f);
        GoldProp prop = gold.GetComponent<GoldProp>();
        prop.Play();

        grass.layer = 9;

        if (node != null) {
            node.CutDown();
        }

        grass.transform.localRotation = Quaternion.Euler(270, 0, 0);
        float time = 0f;
        float x = grass.transform.position.x;
        float y = grass.transform.position.y;
        float z = grass.transform.position.z;

        while (time < grassDisappearTime) {
            time += Time.deltaTime;
            grass.transform.position = new Vector3(x, Mathf.Lerp(y, y + 0.5f, time / grassDisappearTime), z);
            yield return null;
        }
        
        grass.SetActiveRecursively(false);
        // After hiding, the grass is put back at its starting height.
        grass.transform.position = new Vector3(x, y, z);

        particle.gameObject.SetActive(true);
        particle.Play(true);

        UIMangerBase<UIManger>.Instance.UI<Main>().AddGoldForCut();

        // The rhizome appears 0.3 s after the particle starts.
        yield return new WaitForSeconds(0.3f);

        GrassRhizome.SetActive(true);
    }

    /// <summary>
    /// Takes a fixed 0.5 / MoveSpeed seconds whatever the distance, so speed 10 gives 0.05 s. It
    /// stops early if the shuriken is destroyed.
    /// </summary>
    IEnumerator MoveShuriken(Shuriken shuriken, Vector3 postion)
    {
        if (!shuriken.isDestroy) {
            GameObject sGo = shuriken.gameObject;
            float x = sGo.transform.position.x;
            float y = sGo.transform.position.y;
            float z = sGo.transform.position.z;


            float totalTime = 0.5f / shuriken.MoveSpeed;
            float time = 0;
            while (time < totalTime) {
                time += Time.deltaTime;
                if (!shuriken.isDestroy) {
                    sGo.transform.position = new Vector3(Mathf.Lerp(x, postion.x, time / totalTime), y, Mathf.Lerp(z, postion.z, time / totalTime));
                }
                else {
                    time = totalTime;
                }
                yield return null;
            }
            if (!shuriken.isDestroy) {
                sGo.transform.position = new Vector3(postion.x, y, postion.z);
            }
        }
    }

    /// <summary>
    /// Compares the grid coordinates of the tile and the shuriken. Example: tile (4,5) and shuriken
    /// (4,4) give 5-4=1, so left. Same x with y one higher is right; same y with x one lower or
    /// higher is up or down. A diagonal or the same node gives middle.
    /// </summary>
    RelativeLocation checkLocation(Shuriken shuriken)
    {
        Square s = SingletonObj<SquareManger>.Instance.CurrentSquare;
        Grid.NodeItem selfNode = s.GetNode(transform.position);
        Grid.NodeItem shurikenNode = s.GetNode(shuriken.transform.position);

        if (selfNode.x == shurikenNode.x && selfNode.y - shurikenNode.y == 1)
            return RelativeLocation.left;
        if (selfNode.x == shurikenNode.x && selfNode.y - shurikenNode.y == -1)
            return RelativeLocation.right;

        if (selfNode.y == shurikenNode.y && selfNode.x - shurikenNode.x == 1)
            return RelativeLocation.up;
        if (selfNode.y == shurikenNode.y && selfNode.x - shurikenNode.x == -1)
            return RelativeLocation.down;

        return RelativeLocation.middle;
    }
}
