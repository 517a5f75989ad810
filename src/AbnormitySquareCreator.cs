/*
 * Builds a grid of land tiles from a row-major list of per-cell bit masks. CreateSquare walks the
 * grid and passes each mask to CreateBlock. CreateBlock first tries one prefab for the whole mask.
 * If GetBlock has no case for it, CreateBlock splits off the corner bits and, for a pair of
 * opposite sides, one side, and places each part as its own tile on the same cell. GetBlock
 * instantiates one of the prefabs loaded in the constructor and rotates it, and addBlock parents
 * it under the grid root at the cell's coordinates.
 */
using UnityEngine;
using System.Collections.Generic;

public class  AbnormitySquareCreator
	{
		/// <summary>
		/// Values 1, 2, 4 and 8 are the outer corners and 16, 32, 64 and 128 the sides. Edge
		/// combinations are sums of side bits, e.g. innerLeftUp 144 = left 128 + up 16, and
		/// quadrangle 240 is all four sides. Higher single bits mark other cell kinds, and fence
		/// equals FENCES.
		/// </summary>
		public enum NumIndex
		{
			empty = 0,
			concaveUp = 176,
			innerLeftUp = 144,
			leftUp = 1,
			up = 16,
			rightUp = 2,
			innerRightUp = 48,
			concaveLeft = 208,
			left = 128,
			centre = 256,
			right = 32,
			concaveRight = 112,
			innerLeftDown = 192,
			leftDown = 8,
			down = 64,
			rightDown = 4,
			innerRightDown = 96,
			concaveDown = 224,
			quadrangle = 240,
			tag1 = 512,
			stone = 1024,
			crystal = 2048,
			fence = 4096,
		}

		/// <summary>
		/// Corner masks that CreateBlock peels off a mask, each equal to its single-corner NumIndex
		/// value.
		/// </summary>
		public static int ANGLE1 = 0x1;
		public static int ANGLE2 = 0x2;
		public static int ANGLE3 = 0x4;
		public static int ANGLE4 = 0x8;

		/// <summary>
		/// Side masks, equal to up, right, down and left.
		/// </summary>
		public static int SIDE1 = 0x10;
		public static int SIDE2 = 0x20;
		public static int SIDE3 = 0x40;
		public static int SIDE4 = 0x80;

		/// <summary>
		/// Flag that CreateBlock strips before lookup and turns into the fence choice.
		/// </summary>
		public static int FENCES = 0x1000;

		/// <summary>
		/// Prefabs shared by every tile; GetBlock instantiates copies of them.
		/// </summary>
		GameObject centre;
		GameObject corner;
		GameObject concaveCorner;
		GameObject concave;
		GameObject quadrangle;
		GameObject side;

		GameObject concaveCornerFence;
		GameObject concaveFence;
		GameObject quadrangleFence;
		GameObject sideFence;

		/// <summary>
		/// Loads the plain and fence prefab sets once so GetBlock can choose between them by the
		/// fence flag.
		/// </summary>
		public AbnormitySquareCreator ()
		{
			centre = Resources.Load ("Prefab/Land/Land_1") as GameObject;
			corner = Resources.Load ("Prefab/Land/Land_2") as GameObject;
			concaveCorner = Resources.Load ("Prefab/Land/Land_4") as GameObject;
			side = Resources.Load ("Prefab/Land/Land_3") as GameObject;
			concave = Resources.Load ("Prefab/Land/Land_5") as GameObject;
			quadrangle = Resources.Load ("Prefab/Land/Land_6") as GameObject;

			concaveCornerFence = Resources.Load ("Prefab/Land/Land_4_2") as GameObject;
			concaveFence = Resources.Load ("Prefab/Land/Land_5_2") as GameObject;
			quadrangleFence = Resources.Load ("Prefab/Land/Land_6_2") as GameObject;
			sideFence = Resources.Load ("Prefab/Land/Land_3_2") as GameObject;
		}

		/// <summary>
		/// blocks must hold at least side * side entries, and cell (i, j) reads index i * side + j,
		/// e.g. side 3 reads cell (1, 2) from entry 5. The root is shifted on z by
		/// ManualGameManger.OFFSET, and the tiles sit under it at local (i, 0, j).
		/// </summary>
		public GameObject CreateSquare (List<int> blocks, int side)
		{
			GameObject root = new GameObject ("AbnormitySquare");

			root.transform.position = new Vector3 (0, 0, ManualGameManger.OFFSET);
			for (int i = 0; i < side; i++) {
				for (int j = 0; j < side; j++) {
					CreateBlock (blocks [i * side + j], root, i, j);
				}
			}

			return root;
		}

		/// <summary>
		/// Example: 4177 = 4096 + 1 + 16 + 64 sets isFence and leaves 81, which has no case. Bit 1
		/// becomes a leftUp corner, and the remaining 80 is up plus down, so up and then down are
		/// placed, all on the same cell.
		/// </summary>
		void CreateBlock (int index, GameObject root, int i, int j)
		{
			bool isFence = false;
			if ((index & FENCES) != 0) {
				isFence = true;
				index = index ^ FENCES;
			}

			// A mask with its own case is placed whole and the split is skipped.
			if (!addBlock ((NumIndex)(index), root, i, j, isFence)) {
				// Zero, the empty cell, places nothing.
				if (index != 0) {
					int leave = index;
					// Each corner bit becomes its own corner tile and is removed from leave, so
					// the rest can still match a side or inner-corner case.
					if ((leave & ANGLE1) != 0) {
						leave = leave ^ ANGLE1;
						addBlock ((NumIndex)(ANGLE1), root, i, j, isFence);
					}
					if ((leave & ANGLE2) != 0) {
						leave = leave ^ ANGLE2;
						addBlock ((NumIndex)(ANGLE2), root, i, j, isFence);
					}
					if ((leave & ANGLE3) != 0) {
						leave = leave ^ ANGLE3;
						addBlock ((NumIndex)(ANGLE3), root, i, j, isFence);
					}
					if ((leave & ANGLE4) != 0) {
						leave = leave ^ ANGLE4;
						addBlock ((NumIndex)(ANGLE4), root, i, j, isFence);
					}
					// Opposite sides have no combined prefab, so one is placed here and the other
					// stays in leave.
					if (leave == SIDE1 + SIDE3) {
						leave = leave ^ SIDE1;
						addBlock ((NumIndex)(SIDE1), root, i, j, isFence);
					} else if (leave == SIDE2 + SIDE4) {
						leave = leave ^ SIDE2;
						addBlock ((NumIndex)(SIDE2), root, i, j, isFence);
					}
					// If the remainder has no case, for example 0 after only corner bits, addBlock
					// returns false and nothing more is added.
					addBlock ((NumIndex)(leave), root, i, j, isFence);
				}
			}
		}

		/// <summary>
		/// The false return is how CreateBlock learns that a mask must be split.
		/// </summary>
		bool addBlock (NumIndex index, GameObject root, int i, int j, bool isFence)
		{
			GameObject block = GetBlock (index, isFence);
			if (block != null) {
				// The root is never rotated, so the rotation GetBlock set stays the same after
				// parenting.
				block.transform.parent = root.transform;
				block.transform.localPosition = new Vector3 (i, 0, j);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every piece is tilted -90 on X and turned on Y to face its direction. Side,
		/// inner-corner, concave and quadrangle pieces use the fence prefab when isFence is set.
		/// Corners, centre, tag1 and crystal always use plain prefabs. Values with no case return
		/// null.
		/// </summary>
		GameObject GetBlock (NumIndex index, bool isFence)
		{
			switch (index) {

				case NumIndex.leftUp:
					{
						GameObject angle = GameObject.Instantiate (corner) as GameObject;
						angle.transform.localEulerAngles = new Vector3 (-90, 180, 0);
						return angle;
					}
				

				case NumIndex.leftDown:
					{
						GameObject angle = GameObject.Instantiate (corner) as GameObject;
						angle.transform.localEulerAngles = new Vector3 (-90, 90, 0);
						return angle;
					}
				

				case NumIndex.rightUp:
					{
						GameObject angle = GameObject.Instantiate (corner) as GameObject;
						angle.transform.localEulerAngles = new Vector3 (-90, -90, 0);
						return angle;
					}
				

				case NumIndex.rightDown:
					{
						GameObject angle = GameObject.Instantiate (corner) as GameObject;
						angle.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return angle;
					}

				case NumIndex.up:
					{
						GameObject slide = isFence ? GameObject.Instantiate (sideFence) as GameObject : GameObject.Instantiate (side) as GameObject;
						slide.transform.localEulerAngles = new Vector3 (-90, 180, 0);
						return slide;
					}


				case NumIndex.down:
					{
						GameObject slide = isFence ? GameObject.Instantiate (sideFence) as GameObject : GameObject.Instantiate (side) as GameObject;
						slide.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return slide;
					}
					

				case NumIndex.left:
					{
						GameObject slide = isFence ? GameObject.Instantiate (sideFence) as GameObject : GameObject.Instantiate (side) as GameObject;
						slide.transform.localEulerAngles = new Vector3 (-90, 90, 0);
						return slide;
					}
					

				case NumIndex.right:
					{
						GameObject slide = isFence ? GameObject.Instantiate (sideFence) as GameObject : GameObject.Instantiate (side) as GameObject;
						slide.transform.localEulerAngles = new Vector3 (-90, -90, 0);
						return slide;
					}
					
				case NumIndex.innerLeftUp:
					{
						GameObject innerAngle = isFence ? GameObject.Instantiate (concaveCornerFence) as GameObject : GameObject.Instantiate (concaveCorner) as GameObject;
						innerAngle.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return innerAngle;
					}
					

				case NumIndex.innerRightUp:
					{
						GameObject innerAngle = isFence ? GameObject.Instantiate (concaveCornerFence) as GameObject : GameObject.Instantiate (concaveCorner) as GameObject;
						innerAngle.transform.localEulerAngles = new Vector3 (-90, 90, 0);
						return innerAngle;
					}


				case NumIndex.innerLeftDown:
					{
						GameObject innerAngle = isFence ? GameObject.Instantiate (concaveCornerFence) as GameObject : GameObject.Instantiate (concaveCorner) as GameObject;
						innerAngle.transform.localEulerAngles = new Vector3 (-90, -90, 0);
						return innerAngle;
					}
				

				case NumIndex.innerRightDown:
					{
						GameObject innerAngle = isFence ? GameObject.Instantiate (concaveCornerFence) as GameObject : GameObject.Instantiate (concaveCorner) as GameObject;
						innerAngle.transform.localEulerAngles = new Vector3 (-90, 180, 0);
						return innerAngle;
					}
				

				case NumIndex.concaveUp:
					{
						// The local name hides the field, hence this.concave.
						GameObject concave = isFence ? GameObject.Instantiate (concaveFence) as GameObject : GameObject.Instantiate (this.concave) as GameObject;
						concave.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return concave;
					}

				case NumIndex.concaveRight:
					{
						GameObject concave = isFence ? GameObject.Instantiate (concaveFence) as GameObject : GameObject.Instantiate (this.concave) as GameObject;
						concave.transform.localEulerAngles = new Vector3 (-90, 90, 0);
						return concave;
					}


				case NumIndex.concaveDown:
					{
						GameObject concave = isFence ? GameObject.Instantiate (concaveFence) as GameObject : GameObject.Instantiate (this.concave) as GameObject;
						concave.transform.localEulerAngles = new Vector3 (-90, 180, 0);
						return concave;
					}
				

				case NumIndex.concaveLeft:
					{
						GameObject concave = isFence ? GameObject.Instantiate (concaveFence) as GameObject : GameObject.Instantiate (this.concave) as GameObject;
						concave.transform.localEulerAngles = new Vector3 (-90, -90, 0);
						return concave;
					}
				

				case NumIndex.centre:
					{
						GameObject centre = GameObject.Instantiate (this.centre) as GameObject;
						centre.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return centre;
					}
				

				case NumIndex.quadrangle:
					{
						GameObject quad = isFence ? GameObject.Instantiate (quadrangleFence) as GameObject : GameObject.Instantiate (this.quadrangle) as GameObject;
						quad.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return quad;
					}

				// tag1 and crystal reuse the centre prefab with the same rotation.
				case NumIndex.tag1:
					{
						GameObject tar = GameObject.Instantiate (this.centre) as GameObject;
						tar.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return tar;
					}
				case NumIndex.crystal:
					{
						GameObject tar = GameObject.Instantiate (this.centre) as GameObject;
						tar.transform.localEulerAngles = new Vector3 (-90, 0, 0);
						return tar;
					}

				default:
					return null;
				}
		}
	}
