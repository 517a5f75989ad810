/*
 * Lays out a square of NodeItem cells centred on the world origin, fills them with grass objects
 * in row-major order, and answers queries on them. The queries cover a world position to a cell, a
 * 1-based index to a cell, the 8 neighbours of a cell, whether inner grass remains, and the
 * nearest grass cell searched ring by ring outward. Row index i runs along -z and column index j
 * along +x, and getItem inverts the constructor's mapping. Before setGrasses no cell holds grass,
 * so CheckGrass returns false and GetNearbyNode returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid
{ 
        public const bool isTest = true;
        public GameObject TestObj;
		public GameObject Root;
    public enum CheckType
    {
        Up=1,
		UpAntiCW=2,
        Down=3,
		DownAntiCW=4,
        Left=5,
		LeftAntiCW=6,
        Right=7,
		RightAntiCW=8
    }
    /// <summary>
    /// Plain coordinates for ring cells, which may lie outside the grid until they are
    /// bounds-checked.
    /// </summary>
    public struct Node
    {
        public int x;
        public int y;
        public Node(int x,int y)
        {
            this.x = x;
            this.y = y;
        }
    }
	/// <summary>
	/// With an even side, cell centres sit on half units so the grid stays centred; with an odd
	/// side, the middle cell sits on the origin.
	/// </summary>
	private bool isEven;

    private NodeItem[,] grid;
    public class NodeItem
    {
        public bool isWall;
        public Vector3 pos;
        public int x;
        public int y;
        public int gCost;
        public int hCost;
        public NodeItem parent;
        public GameObject go;
		public GameObject Grass;
		public NodeItem(bool isWall, Vector3 pos, int x, int y)
        {
            this.isWall = isWall;
            this.pos = pos;
            this.x = x;
            this.y = y;
        }
        public int fCost
        {
            get
            {
                return gCost + hCost;
            }
        }
		public void SetGrass(GameObject grass)
		{
			Grass=grass;
			// A cell holding grass is flagged isWall; CutDown clears both fields.
			isWall=true;
		}
		public void CutDown()
		{
			Grass=null;
			isWall=false;
		}
    }
    private int w;
    private int h;
    public Grid(int side)
    {
        w = side;
        h = side;
		isEven=(side%2==0);

        grid = new NodeItem[w, h];
		// Half the side in cells. With side 3, offset is 1, so [0,0] sits at (-1,0,1) and [2,2] at
		// (1,0,-1); with side 4, offset is 2 and [0,0] sits at (-1.5,0,1.5).
		int offset=isEven?w/2:(w - 1) / 2;
		for (int i = 0; i < w; i++)
		{
			for (int j = 0; j < h; j++)
			{
                Vector3 pos = new Vector3(isEven?j-offset+0.5f:j-offset, 0, isEven?offset-i-0.5f:offset-i);
                grid[i, j] = new NodeItem(true, pos, i, j);
            }
        }
    }
    public void setGrasses(List<GameObject> grasses)
    {
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < w; j++)
            {
                // Reads grasses row-major at index i*w+j, so the list needs at least w*w entries
                // or indexing throws.
                grid[i, j].SetGrass(grasses[i * w + j]);
            }
        }
    }

	/// <summary>
	/// Checks only the inner cells and skips the outer ring: with side 3 only the centre counts,
	/// and sides below 3 always return false.
	/// </summary>
	public bool CheckGrass()
	{
		for(int i=0;i<w-2;i++)
		{
			for(int j=0;j<w-2;j++)
			{
				if(grid[i+1,j+1].Grass!=null)
				{
					return true;
				}
			}
		}
		return false;
	}
	public Dictionary<string,NodeItem> GetMap()
	{
		Dictionary<string,NodeItem> Map=new Dictionary<string, NodeItem>();
		for (int i = 0; i < w; i++)
		{
			for (int j = 0; j < h; j++)
			{
				NodeItem node=grid[i,j];
				Map.Add(node.x+"-"+node.y,node);
			}
		}
		return Map;
	}
    public NodeItem getItem(Vector3 position)
    {
		int offset=isEven?w/2:(w - 1) / 2;
        float z = position.z;
        float x = position.x;
		if(isEven)
		{
			// Inverts the constructor's mapping. With side 4, position (-1.5,_,1.5) gives row
			// round(2-1.5-0.5)=0 and column 0.
			z = Mathf.RoundToInt(offset-z-0.5f);
			x = Mathf.RoundToInt(offset+x-0.5f);
		}
		else
		{
			z = Mathf.RoundToInt(offset-z);
			x = Mathf.RoundToInt(offset+x);
		}
		
        // Clamping sends any position beyond the edge to the nearest edge cell, so this never
        // returns null.
        int i = Mathf.Clamp((int)z, 0, w - 1);
        int j = Mathf.Clamp((int)x, 0, h - 1);
        return grid[i, j];
    }
    /// <summary>
    /// Returns the up to 8 surrounding cells (only 3 at a corner), never the cell itself.
    /// </summary>
    public List<NodeItem> getNeibourhood(NodeItem node)
    {
        List<NodeItem> lists = new List<NodeItem>();
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (i == 0 && j == 0)
                {
                    continue;
                }
                int x = node.x + i;
                int y = node.y + j;
                if (x < w && x >= 0 && y < h && y >= 0)
                {
                    lists.Add(grid[x, y]);
                }
            }
        }
        return lists;
    }

	/// <summary>
	/// Returns the cell itself if it has grass. Otherwise it probes square rings of growing radius
	/// up to w-1, which reaches every cell, and returns the pick from the closest ring holding
	/// grass, or null.
	/// </summary>
	internal NodeItem GetNearbyNode(NodeItem node,CheckType type)
	{
		if(node.Grass!=null)
			return node;
		for(int i=0;i<w-1;i++)
		{
            var n=checkNearbyNode(node, i + 1,type);
            if(n!=null && n.Grass!=null)
                return n;
		}
        return null;
	}

    /// <summary>
    /// Builds the ring at radius layer as 8*layer coordinates in a fixed order. For layer 1 around
    /// (x,y) the order is (x-1,y-1), (x-1,y), (x-1,y+1), (x,y+1), (x+1,y+1), (x+1,y), (x+1,y-1),
    /// (x,y-1).
    /// </summary>
    private NodeItem checkNearbyNode(NodeItem node, int layer,CheckType type)
    {
        List<Node> nodes=new List<Node>();
        nodes.Add(new Node(node.x- layer, node.y - layer));
        for (int i = 0; i < 2 * layer-1; i++)
        {
            nodes.Add(new Node(node.x - layer, node.y - layer + i + 1));
        }
        nodes.Add(new Node(node.x - layer, node.y + layer));
        for (int i = 0; i < 2 * layer-1; i++)
        {
            nodes.Add(new Node(node.x -layer+ i + 1, node.y + layer));
        }
        nodes.Add(new Node(node.x + layer, node.y + layer));
        for (int i = 0; i < 2 * layer-1; i++)
        {
            nodes.Add(new Node(node.x +layer, node.y + layer - i - 1));
        }
        nodes.Add(new Node(node.x + layer, node.y - layer));
        for (int i = 0; i < 2 * layer-1; i++)
        {
            nodes.Add(new Node(node.x +layer- i - 1, node.y - layer));
        }
        // start is a 1-based position in that list. For layer 1 it is 2, 4, 6 or 8, that is
        // (x-1,y), (x,y+1), (x+1,y) or (x,y-1) for Up, Right, Down and Left.
        int start = 2 + (layer - 1);
        int all = 8 + 8 * (layer - 1);
        switch(type)
        {
            case CheckType.Right:
			case CheckType.RightAntiCW:
                start= 4 + 3 * (layer - 1);
                break;
			case CheckType.Down:
			case CheckType.DownAntiCW:
				start=6+5*(layer-1);
				break;
            case CheckType.Left:
			case CheckType.LeftAntiCW:
				start=8+7*(layer-1);
				break;
            default:
                break;
        }

        int res=-1;
        int min=10086;
        // Visits every ring cell once from start. Odd CheckType values step forward and even ones
        // step backward, wrapping between 1 and all. The smallest Manhattan distance wins, and the
        // strict comparison keeps the first cell met, so start and direction break ties.
        for (int i = 0; i < all; i++)
        {
            Node n = nodes[start - 1];
            if (n.x < w && n.x >= 0 && n.y < w && n.y >= 0)
            {
                if(grid[n.x,n.y].Grass!=null)
				{
					int dis=getDistance(node,n);
					if(min>dis)
					{
						min=dis;
						res=start-1;
					}
				}
            }
            if((int)type%2 != 0)
            {
                start++;
                if (start > all)
                {
                    start = 1;
                }
            }
            else
            {
                start--;
                if (start < 1)
                {
                    start = all;
                }
            }
        }
        if (res != -1)
        {
            Node n = nodes[res];
            return grid[n.x, n.y];
        }
        return null;
    }
	int getDistance(NodeItem node,Node n)
	{
		return Mathf.Abs(node.x-n.x)+Mathf.Abs(node.y-n.y);
	}

    /// <summary>
    /// Drops every cell's object to y 0, then lifts those in lines to 0.1. Every go field must be
    /// set or this throws.
    /// </summary>
    public void updatePath(List<NodeItem> lines)
    {
        
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                grid[i, j].go.transform.position = new Vector3(grid[i, j].pos.x, 0, grid[i, j].pos.z);
            }
        }
        for(int i=0;i<lines.Count;i++)
        {
            lines[i].go.transform.position = new Vector3(lines[i].pos.x, 0.1f, lines[i].pos.z) ;
        }
    }

    /// <summary>
    /// Maps a 1-based row-major index to a cell: with side 3, num 5 becomes 4, giving row 1 and
    /// column 1. A num of 0 or any out-of-range number returns null.
    /// </summary>
    public NodeItem GetNode(int num)
    {
        num--;
        int x = num / w;
        int y = num % w;
        if(x >= 0 && x < w && y >= 0 && y < w)
        {
            return grid[x, y];
        }
        return null;
    }
}
