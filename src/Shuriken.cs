/*
 * A spinning blade drops onto a square's grid, walks a list of grid locations cutting each grass
 * tile, and then roams random neighbouring grass until a pick finds none. Callers set the square,
 * the path and the item properties before calling DelayAppear. The appear coroutine then chains
 * the bounce, the spin-up, the path walk and the roaming in order. All motion runs as coroutines,
 * so StopAllCoroutines in Disappear, DisappearImmediately and DelayDestroy ends whatever stage is
 * running. Update spins the blade at realRotateSpeed, which the spin-up and slow-down coroutines
 * change over time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using jalriNor.Excel;

// 刀
public class Shuriken : MonoBehaviour
{
	public List<int> Path;
	Square square;
	public float MoveSpeed = 2f;
	public BigNumber Damage = new BigNumber();
	int RotateSpeed = 700;
	public static int ShurikenDropHeight = 2;
	public static int MaxRotateSpeed = 700;
	float realRotateSpeed = 400f;
	public int Level = 1;
	ItemInfo property;
	public bool isDestroy = false;
	Grid.CheckType checkType;
	TrailRenderer render;
	GameObject trailing;
	GameObject particle;
	Color normalColor;
	public int Location = 1;
	int index = 0;
	int allLocCount;
	int num;
	//动画相关
	float appearTime = 0.5f;
	float disappearTime = 1.0f;
	/// <summary>
	/// Resting height of the blade above the grid; every landing and every move keeps this height.
	/// </summary>
	static float Y = 0.16f;
	public void OnEnable()
	{
		// This runs on every enable and throws if the child is missing, so SetProperty and Appear
		// can count on trailing being set.
		this.trailing = this.transform.FindChild("tuowei").gameObject;
		this.render = trailing.GetComponent<TrailRenderer>();
  	}

	void setColor(Color color)
	{
		render.material.SetColor("_TintColor", color);
	}
	public void SetPath(int[] path)
	{
		this.Path = new List<int>();
		for (var i = 0; i < path.Length; i++)
		{
			Path.Add(path[i]);
		}
 	}
	/// <summary>
	/// Unlike the array overload, this keeps the caller's list itself, so the caller's later edits
	/// to it show up here.
	/// </summary>
	public void SetPath(List<int> path)
	{
		this.Path = path;
	}

	public void SetSquare(Square s)
	{
		this.square = s;
	}


	GameObject Boom;
	public void SetProperty(ItemInfo prop)
	{
		property = prop;
		Level = property.item_level;
		Damage.SetNumber(prop.item_dmg, prop.dmg_unit);
		// An item_speed of 5 gives 15 world units per second in moveToNode.
		MoveSpeed = property.item_speed + 10;
		// With a per-level step of 20, level 3 gives 700 + 60 = 760 degrees per second.
		RotateSpeed = MaxRotateSpeed + GameParameter.ShurikenSpeedUpPerLv * Level;
		//init color
		normalColor = translateColor(property.rgb_info);
		setColor(normalColor);
		//init trailing
		trailing.SetActive(false);
		//init particles
		Transform tran = this.transform.FindChild("lizi_" + Level);
		if (tran != null)
		{
			particle = tran.gameObject;
			particle.SetActive(false);
		}
	}

	/// <summary>
	/// "255,128,0" becomes (1, about 0.502, 0). A null or empty string, or one without exactly
	/// three parts, gives white, and a part that is not a number makes float.Parse throw.
	/// </summary>
	Color translateColor(string colorInfo)
	{
		if (!string.IsNullOrEmpty(colorInfo))
		{
			string[] colors = colorInfo.Split(',');
			if (colors.Length == 3)
			{
				var r = float.Parse(colors[0]) / 255;
				var g = float.Parse(colors[1]) / 255;
				var b = float.Parse(colors[2]) / 255;
				return new Color(r, g, b);
			}
		}
		return Color.white;
	}

	public void ClearData()
	{
		this.square = null;
		Path = null;
	}

	//移动到路径的第一个点
	public void Init()
	{
		if (Path != null && square != null)
		{
			int loc = Path[0];
			Vector3 pos = square.GetNode(loc).pos;
			pos.y = Y;
			transform.position = pos;
		}
	}
	
	//转
	void Update()
	{
		// The angle in degrees per second is negative, so the blade turns clockwise when seen from
		// above.
		transform.Rotate(Vector3.up, -Time.deltaTime * realRotateSpeed);
	}
	
	//延迟销毁
	public void DelayDestroy()
	{
		StopAllCoroutines();
		isDestroy = true;
		// The blade is moved far off screen and its children are turned off. The root is turned
		// back on because a coroutine cannot start on an inactive object.
		transform.position = Vector3.one * 10000;
		gameObject.SetActiveRecursively(false);
		gameObject.SetActive(true);
		StartCoroutine(delayDestroy());
	}
	
	IEnumerator delayDestroy()
	{
		yield return new WaitForSeconds(2f);
		Destroy(gameObject);
	}

	#region 裁剪
	IEnumerator cutWithPath()
	{
		if (Path != null)
		{
			bool isNeedMoveTo = false;
			for (var i = 0; i < Path.Count; i++)
			{
				int loc = Path[i];
				var node = square.GetNode(loc);
				// A missing node or a missing grass tile only sets the flag. The blade then
				// travels to the next tile that still has grass before cutting it.
				if (node == null || node.Grass == null)
				{
					isNeedMoveTo = true;
				}
				else
				{
					if (isNeedMoveTo)
					{
						// The route starts at the node under the blade's current position, not at
						// the last path entry, because skipped entries were never visited.
						var start = square.GetNode(transform.position);
						var nodes = square.aStar.FindPath(start, node);
						yield return StartCoroutine(moveWithPath(nodes));
						isNeedMoveTo = false;
					}

					// The check is repeated because frames pass during the travel.
					if (node != null && node.Grass != null)
					{
						var gSquare = node.Grass.GetComponent<GrassSquare>();
						yield return StartCoroutine(gSquare.Cut(this, node));
					}
					else
					{
						isNeedMoveTo = true;
					}
					
					yield return null;
				}
			}
		}
		
		yield return StartCoroutine(cutWithoutPath());
	}

	IEnumerator cutWithoutPath()
	{
		Grid.NodeItem node = square.GetNode(transform.position);
		yield return StartCoroutine(moveToNode(node));

		while (true)
		{
			// Random.Range with ints excludes the upper bound, so the direction is 1 to 8. The
			// loop ends at the first pick without grass, even if grass remains in other
			// directions.
			var n = square.GetNearbyNode(node, (Grid.CheckType)UnityEngine.Random.Range(1, 9));
			if (n != null && n.Grass != null)
			{
				if (node != n)
				{
					List<Grid.NodeItem> nodes = square.aStar.FindPath(node, n);		
					yield return StartCoroutine(moveWithPath(nodes));
				}

				if (n != null && n.Grass != null)
				{
					var gSquare = n.Grass.GetComponent<GrassSquare>();
					yield return StartCoroutine(gSquare.Cut(this, n));
				}
				node = n;
			}
			else
			{
				break;
			}
		}

		// This is reached only when roaming ends. A path walk that is stopped by Disappear or
		// DelayDestroy never calls it.
		SingletonObj<GameManger>.Instance.CutEnd();
	}

	private Grid.NodeItem getNearbyNode()
	{
		int loc = Path[index];
		Grid.NodeItem node = square.GetNode(loc);
		index++;
		if (index >= allLocCount)
		{
			index = 0;
		}

		return node;
	}

	IEnumerator moveWithPath(List<Grid.NodeItem> nodes)
	{
		//删掉检查的那一个,少走一个点
		if (nodes != null && nodes.Count >= 3 && nodes[nodes.Count - 1] == nodes[nodes.Count - 3])
		{
			nodes.RemoveAt(nodes.Count - 1);
			nodes.RemoveAt(nodes.Count - 1);
		}
		
		//移动
		if (nodes != null && nodes.Count > 1)
		{
			// Entries are visited from last to index 1, so nodes[0] is never moved to.
			for (int i = nodes.Count - 1; i > 0; i--)
			{
				var tempNode = nodes[i];
				yield return StartCoroutine(moveToNode(tempNode));
			}
		}
	}

	IEnumerator moveToNode(Grid.NodeItem node)
	{
		GameObject sGo = this.gameObject;
		float startPosX = sGo.transform.position.x;
		float startPosY = sGo.transform.position.y;
		float startPosZ = sGo.transform.position.z;
		// For example, 3 units at speed 12 take 0.25 seconds. A zero distance skips the loop and
		// goes straight to the final snap.
		float totalTime = new Vector2(node.pos.x - startPosX, node.pos.z - startPosZ).magnitude / MoveSpeed;
		Vector3 postion = node.pos;

		float time = 0;
		while (time < totalTime)
		{
			time += Time.deltaTime;
			sGo.transform.position = new Vector3(Mathf.Lerp(startPosX, postion.x, time / totalTime), startPosY, Mathf.Lerp(startPosZ, postion.z, time / totalTime));
 			yield return null;
		}

		// Time overshoots on the last frame, so the position is set exactly to the target here.
		sGo.transform.position = new Vector3(postion.x, startPosY, postion.z);
	}

	#endregion
	public void DelayAppear()
	{
		if (SingletonObj<SquareManger>.Instance.isInCutting)
		{
			Appear();
			StartCoroutine(PlayBoom());
		}
		else
		{
			this.gameObject.SetActiveRecursively(false);
		}
	}

	private IEnumerator PlayBoom()
	{
		if (property != null)
		{
			// A prefab for this level is tried first, then the shared one. The burst is placed at
			// the first path node, so Path and square must already be set.
			GameObject particle = Resources.Load("Prefab/ShurikenEff/Lizi_Shuriken_" + property.item_level) as GameObject;
			if (particle == null)
			{
				particle = Resources.Load("Prefab/ShurikenEff/Lizi_Shuriken_tongyong") as GameObject;
			}
			if (particle != null)
			{
				Boom = Instantiate(particle) as GameObject;
				int loc = Path[0];
				Boom.transform.position = square.GetNode(loc).pos;
			}
		}
		yield return new WaitForSeconds(0.2f);
		if (Boom != null)
		{
			Boom.GetComponent<BoomPritcle>().Play();
		}
		DoodlePlatform.Vibrate(3);
	}

	#region 出现和消失动画,不受速度的影响
	public void Appear()
	{
		this.Init();
		trailing.SetActive(true);
		gameObject.SetActive(true);
		realRotateSpeed = 0;
		float y = Y;
		// The blade starts 2 above the resting height (2.16) and is not turning until speedUp
		// runs.
		transform.position = new Vector3(transform.position.x, y + Shuriken.ShurikenDropHeight, transform.position.z);
		checkType = (Grid.CheckType)UnityEngine.Random.Range(1, 9);
		StartCoroutine(appear(y));

	}

	IEnumerator appear(float y)
	{
		yield return null;

		float time = 0;
		float scaleStart = transform.localScale.x;
		float scaleEnd = 1.5f;
		float scaleCurrent = 0;
		while (time <= appearTime)
		{
			time += Time.deltaTime;
			this.transform.position = new Vector3(transform.position.x, BezierCurve.easeOutBounce(y + Shuriken.ShurikenDropHeight, y, time / appearTime), transform.position.z);
			
			scaleCurrent = BezierCurve.easeOutBounce(scaleStart, scaleEnd, time / appearTime);
			transform.localScale = Vector3.one * scaleCurrent;
			
			yield return null;
		}
		// The loop can stop slightly past appearTime, so the final height and a scale of 1.5 are
		// set exactly.
		transform.position = new Vector3(transform.position.x, y, transform.position.z);
		transform.localScale = Vector3.one * scaleEnd;

		//加速	
		yield return StartCoroutine(speedUp());
		//砍头
		yield return StartCoroutine(cutWithPath());
	}

	IEnumerator speedUp()
	{
		yield return null;

		float time = appearTime / 2;
		// A RotateSpeed of 700 becomes 1400 while the GameClock speed-up is on.
		var MaxSpeed = SingletonObj<GameClock>.Instance.IsSpeedUp ? RotateSpeed * 2 : RotateSpeed;

		while (time > 0)
		{
			time -= Time.deltaTime;
			// The ratio falls from 1 to 0 over a quarter second.
			realRotateSpeed = BezierCurve.linear(MaxSpeed, 0, time / (appearTime / 2));
			yield return null;
		}
	}

	public void DisappearImmediately()
	{
		StopAllCoroutines();
		trailing.SetActive(false);
		gameObject.SetActiveRecursively(false);
	}

	public void Disappear()
	{
		StopAllCoroutines();
		trailing.SetActive(false);
		// The shrink and the spin-down run side by side, each for disappearTime.
		StartCoroutine(disappear());
		StartCoroutine(slowDown());
	}

	IEnumerator disappear()
	{
		yield return null;
		// The scale set by appear is reset to 1 so that the shrink starts from full size.
		transform.localScale = Vector3.one;

		float time = disappearTime;
		float currentScale = 1;

		while (time > 0)
		{
			time -= Time.deltaTime;
			currentScale = BezierCurve.easeInBack(0, 1, time / disappearTime);
			transform.localScale = new Vector3(currentScale, currentScale, currentScale);

			yield return null;
		}

		// Two extra frames pass before the object is hidden.
		yield return null;
		yield return null;
		this.gameObject.SetActiveRecursively(false);
	}

	IEnumerator slowDown()
	{
		yield return null;

		float time = disappearTime;

		while (time > 0)
		{
			time -= Time.deltaTime;
			// The ratio falls from 1 to 0 over one second.
			realRotateSpeed = BezierCurve.linear(0, RotateSpeed, time / disappearTime);
			yield return null;
		}
	}

	#endregion
}
