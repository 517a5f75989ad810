/*
 * Runs the player's spinning blade: it drops in, is steered by touch, cuts grass under and around
 * it, and ends the round. OnEnable caches the trail, then SetProperty loads damage, colour and
 * spin speed. Appear lifts the blade, bounces it down, and only then sets CanMove and starts play
 * before spinning it up. Every frame Update spins it and Cut mows the grid, while FixedUpdate
 * moves it along the touch direction after calculateVector steers it off fences. Disappear, Drop,
 * DelayDestroy and Revive end or restore a run, and lastGrassNode ties Cut, Revive and GetLastPos
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using jalriNor.Excel;

public class ManualShuriken : MonoBehaviour
{
	private AbnormitySquare square;
	private ItemInfo property;
	public bool isDestroy;
	public BigNumber Damage = new BigNumber();
	private int RotateSpeed = 700;
	private TrailRenderer render;
	private GameObject trailing;
	private List<GrassNode> effectNodes;
	private GameObject particle;
	private GameObject splash;
	private Color normalColor;
	public int Level = 1;
	public int Location = 1;
	public static int ShurikenDropHeight = 2;
	public static int MaxRotateSpeed = 1000;
	/// <summary>
	/// The spin actually applied each frame; Appear zeroes it and speedUp raises it toward
	/// RotateSpeed.
	/// </summary>
	private float realRotateSpeed = 400f;
	private float appearTime = 0.5f;
	private float disappearTime = 2f;
	private float dropTime = 0.5f;
	/// <summary>
	/// Last land tile the blade stood on, used for the leaving-land check, Revive and GetLastPos.
	/// </summary>
	private GrassNode lastGrassNode;
	private GameObject Boom;
	private static float Y = 0.608f;
	public Vector2 Vector = Vector2.zero;
	private Vector2 realVector = Vector2.zero;
	public float TouchSpeed;
	public float Speed = 2.75f;
	/// <summary>
	/// Size of the push-back speed set on an axis when the blade nears a fence.
	/// </summary>
	private float pushBackSpeed = 0.5f;
	public bool CanMove;

	public void OnEnable()
	{
		this.trailing = base.transform.FindChild("tuowei").gameObject;
		this.render = this.trailing.GetComponent<TrailRenderer>();
	}

	public void SetTouchData(Vector2 vector, float speed)
	{
		Vector = vector;
		TouchSpeed = speed;
		calculateVector();
	}

	private void setColor(Color color)
	{
		this.render.material.SetColor("_TintColor", color);
	}

	public void SetSquare(AbnormitySquare s)
	{
		this.square = s;
	}

	public void SetProperty(ItemInfo prop)
	{
		this.property = prop;
		this.Level = this.property.item_level;
		this.Damage.SetNumber(prop.item_dmg, prop.dmg_unit);
		// Every blade spins at the shared maximum, whatever its item data says.
		this.RotateSpeed = MaxRotateSpeed;
		this.normalColor = this.translateColor(this.property.rgb_info);
		this.setColor(this.normalColor);
		this.trailing.SetActive(false);
		Transform tran = base.transform.FindChild("lizi_" + this.Level);
		if (tran != null)
		{
			this.particle = tran.gameObject;
			this.particle.SetActive(false);
		}
	}

	/// <summary>
	/// Reads "r,g,b" in 0 to 255 and scales each to 0 to 1, so "255,51,0" gives (1, 0.2, 0). Empty
	/// input or any count other than three parts gives white, and a non-numeric part makes
	/// float.Parse throw.
	/// </summary>
	private Color translateColor(string colorInfo)
	{
		if (!string.IsNullOrEmpty(colorInfo))
		{
			string[] rgb = colorInfo.Split(new char[]
			{
				','
			});
			if (rgb.Length == 3)
			{
				float r = float.Parse(rgb[0]) / 255f;
				float g = float.Parse(rgb[1]) / 255f;
				float b = float.Parse(rgb[2]) / 255f;
				return new Color(r, g, b);
			}
		}
		return Color.white;
	}

	public void ClearData()
	{
		this.square = null;
	}

	private void Update()
	{
		base.transform.Rotate(Vector3.up, -Time.deltaTime * this.realRotateSpeed);
		if (SingletonObj<GameManger>.Instance.MGameManger.IsPlaying)
		{
			this.Cut();
		}
	}

	public void Cut()
	{
		if (!this.CanMove)
		{
			return;
		}
		// A fully mowed grid ends the round before any other check.
		if (this.square.Grid.CheckAllCut())
		{
			SingletonObj<GameManger>.Instance.MGameManger.AllClear();
			return;
		}
		GrassNode item = this.square.Grid.GetItem(base.transform.position, false);
		if (item != null)
		{
			Vector2 vector = new Vector2(base.transform.position.x, base.transform.position.z);
			// Off land, the round is lost if the blade is near the tile's centre (squared distance
			// under 0.1) or more than 1 unit from the last land tile on either axis. Otherwise it
			// can stay near an edge.
			if (!item.CheckLand())
			{
				if (item.CalculateSqrLength2(vector) < 0.1f || Mathf.Abs(vector.x - this.lastGrassNode.RealPos.x) > 1f || Mathf.Abs(vector.y - this.lastGrassNode.RealPos.y) > 1f)
				{
					SingletonObj<GameManger>.Instance.MGameManger.Die(false);
					return;
				}
			}
			else
			{
				this.lastGrassNode = item;
			}
			item.Cut(this);
			// Tiles within 0.8 of the blade are cut in the same frame, which widens the mowed path
			// beyond the tile underneath.
			this.effectNodes = this.square.Grid.GetNearbyGrass(item, vector, 0.8f);
			for (int i = 0; i < this.effectNodes.Count; i++)
			{
				this.effectNodes[i].Cut(this);
			}
		}
	}

	public void DelayDestroy()
	{
		// Root is turned back on after hiding its children, because the delayed Destroy coroutine
		// runs only on an active object. Moving it far away keeps it out of sight and out of the
		// grid for those 2 seconds.
		base.StopAllCoroutines();
		this.isDestroy = true;
		base.transform.position = Vector3.one * 10000f;
		base.gameObject.SetActiveRecursively(false);
		base.gameObject.SetActive(true);
		base.StartCoroutine(this.delayDestroy());
	}

	private IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(2f);
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	public void DelayAppear()
	{
		// When no cutting is under way the blade is just hidden.
		if (SingletonObj<SquareManger>.Instance.isInCutting)
		{
			this.Appear();
		}
		else
		{
			base.gameObject.SetActiveRecursively(false);
		}
	}

	private IEnumerator  PlayBoom()
	{
		if (this.Boom == null && this.property != null)
		{
			GameObject particle = UnityEngine.Resources.Load("Prefab/ShurikenEff/Lizi_Shuriken_" + this.property.item_level) as GameObject;
			if (particle == null)
			{
				particle = (UnityEngine.Resources.Load("Prefab/ShurikenEff/Lizi_Shuriken_tongyong") as GameObject);
			}
			if (particle != null)
			{
				this.Boom = (UnityEngine.Object.Instantiate(particle) as GameObject);
			}
		}
		yield return new WaitForSeconds(0.2f);
		if (this.Boom != null)
		{
			this.Boom.transform.position = base.transform.position;
			this.Boom.GetComponent<BoomPritcle>().Play();
		}
		DoodlePlatform.Vibrate(3);
		yield break;
	}

	public void Appear()
	{
		// Movement stays off until the landing bounce ends, so Cut and FixedUpdate do nothing
		// mid-drop.
		this.CanMove = false;
		this.trailing.SetActive(true);
		base.gameObject.SetActive(true);
		this.realRotateSpeed = 0f;
		float y = Y;
		this.StartCoroutine(this.PlayBoom());
		// Starts ShurikenDropHeight above resting height Y so appear can bounce it down onto the
		// grass.
		base.transform.position = new Vector3(base.transform.position.x, y + ManualShuriken.ShurikenDropHeight, base.transform.position.z);
		this.StartCoroutine(this.appear(y));
	}

	private IEnumerator appear(float y)
	{
		yield return null;
		float time = 0f;
		float scaleStart = base.transform.localScale.x;
		float scaleEnd = 1f;
		float scaleCurrent = 0f;
		// Height and scale follow a bounce ease over appearTime as time/appearTime goes from 0 to
		// 1. The values are then snapped to exact rest, since the last step can overshoot 1.
		while (time <= this.appearTime)
		{
			time += Time.deltaTime;
			base.transform.position = new Vector3(base.transform.position.x, BezierCurve.easeOutBounce(ManualShuriken.ShurikenDropHeight + y, y, time / this.appearTime), base.transform.position.z);
			scaleCurrent = BezierCurve.easeOutBounce(scaleStart, scaleEnd, time / this.appearTime);
			base.transform.localScale = Vector3.one * scaleCurrent;
			yield return null;
		}
		base.transform.position = new Vector3(base.transform.position.x, y, base.transform.position.z);
		base.transform.localScale = Vector3.one * scaleEnd;
		this.CanMove = true;
		// Play begins only here, after landing, then spin ramps up.
		SingletonObj<GameManger>.Instance.MGameManger.IsPlaying = true;
		yield return this.StartCoroutine(this.speedUp());
		yield break;
	}

	private IEnumerator speedUp()
	{
		yield return null;
		// Ramp lasts half of appearTime, 0.25 s. The curve parameter falls from 1 to 0, and the
		// speed is finally set to RotateSpeed exactly.
		float time = this.appearTime / 2f;
		float MaxSpeed = this.RotateSpeed;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			this.realRotateSpeed = BezierCurve.linear(MaxSpeed, 0f, time / (this.appearTime / 2f));
			yield return null;
		}
		this.realRotateSpeed = MaxSpeed;
		yield break;
	}

	public void DisappearImmediately()
	{
		base.StopAllCoroutines();
		this.trailing.SetActive(false);
		base.gameObject.SetActiveRecursively(false);
	}

	public void Disappear()
	{
		base.StopAllCoroutines();
		this.trailing.SetActive(false);
		base.StartCoroutine(this.disappear());
	}

	private IEnumerator disappear()
	{
		yield return null;
		// Shrinks over disappearTime with the curve parameter falling from 1 to 0. Two extra
		// frames pass before the whole object is hidden.
		base.transform.localScale = Vector3.one;
		float time = this.disappearTime;
		float n = 1f;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			n = BezierCurve.easeInBack(0f, 1f, time / this.disappearTime);
			base.transform.localScale = new Vector3(n, n, n);
			yield return null;
		}
		yield return null;
		yield return null;
		base.gameObject.SetActiveRecursively(false);
		yield break;
	}

	private IEnumerator slowDown()
	{
		yield return null;
		float time = this.disappearTime;
		while (time > 0f)
		{
			time -= Time.deltaTime;
			this.realRotateSpeed = BezierCurve.linear(0f, this.RotateSpeed, time / this.disappearTime);
			yield return null;
		}
		yield break;
	}

	public void Drop()
	{
		base.StartCoroutine(this.drop());
	}

	private IEnumerator drop()
	{
		float time = 0f;
		float x = base.transform.position.x;
		float y = base.transform.position.y;
		float z = base.transform.position.z;
		while (time < this.dropTime)
		{
			time += Time.deltaTime;
			// Falls from the current height to 0 with an exponential ease over dropTime. Then a
			// sound plays and a splash is shown just above the blade.
			base.transform.position = new Vector3(x, BezierCurve.easeInExpo(y, 0f, time / this.dropTime), z);
			yield return null;
		}
		SingletonObj<SoundManager>.Instance.PlayingSound("fallinwater");
		// The splash is built once and reused on later drops.
		if (this.splash == null)
		{
			GameObject go = Resources.Load<GameObject>("Prefab/particle/DropWater");
			this.splash = (UnityEngine.Object.Instantiate(go) as GameObject);
		}
		this.splash.transform.position = base.transform.position + new Vector3(0f, 0.3f, 0f);
		this.splash.GetComponent<ParticleSystem>().Play(true);
		base.gameObject.SetActiveRecursively(false);
		yield break;
	}

	public void Revive()
	{
		if (this.lastGrassNode != null)
		{
			// Puts the blade back over the last land tile at resting height Y, shifted on z by
			// ManualGameManger.OFFSET. With no land tile yet it stays put.
			base.transform.position = this.lastGrassNode.pos + new Vector3(0f, ManualShuriken.Y, ManualGameManger.OFFSET);
		}
	}

	public void FixedUpdate()
	{
		calculateVector();
		// Moves only with a non-zero steered direction, after landing and while playing. For
		// example, direction (1,0), Speed 2.75, TouchSpeed 1 and a 0.02 s step move x by 0.055.
		if (realVector.sqrMagnitude != 0f && this.CanMove && SingletonObj<GameManger>.Instance.MGameManger.IsPlaying)
		{
			base.transform.position += new Vector3((realVector.x * Time.deltaTime * this.Speed * TouchSpeed), 0f, (realVector.y * Time.deltaTime * this.Speed * TouchSpeed));
		}
	}

	public Vector2 GetLastPos()
	{
		if (this.lastGrassNode != null)
		{
			return this.lastGrassNode.RealPos;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Starts from the raw touch direction and checks neighbours 4 to 7 of the tile under the
	/// blade. If one is a fence within 1 unit and the blade heads toward it, that axis becomes
	/// pushBackSpeed pointing away. With a fence at index 4 and x = -1, x becomes +0.5, so the blade
	/// bounces instead of stopping.
	/// </summary>
	private void calculateVector()
	{
		realVector.Set(this.Vector.x, this.Vector.y);
		Vector2 shurPos = new Vector2(base.transform.position.x, base.transform.position.z);
		GrassNode[] eightBourhood = this.square.Grid.GetEightBourhood(this.square.Grid.GetItem(base.transform.position, false));
		if (eightBourhood[4].NType == GrassNode.NodeType.Fence && shurPos.x - eightBourhood[4].x <= 1f && realVector.x < 0f)
		{
			realVector.x = this.pushBackSpeed;
		}
		if (eightBourhood[5].NType == GrassNode.NodeType.Fence && eightBourhood[5].x - shurPos.x <= 1f && realVector.x > 0f)
		{
			realVector.x = -this.pushBackSpeed;
		}
		// The y checks compare the blade's z position with the neighbour's RealPos.y, while the x
		// checks use the neighbour's x.
		if (eightBourhood[6].NType == GrassNode.NodeType.Fence && shurPos.y - eightBourhood[6].RealPos.y <= 1f && realVector.y < 0f)
		{
			realVector.y = this.pushBackSpeed;
		}
		if (eightBourhood[7].NType == GrassNode.NodeType.Fence && eightBourhood[7].RealPos.y - shurPos.y <= 1f && realVector.y > 0f)
		{
			realVector.y = -this.pushBackSpeed;
		}
	}

	internal void ReviveOutTime()
	{
		this.gameObject.SetActive(false);
	}
}
