/*
 * Builds a square board of GrassNode cells from a flat list of type codes and keeps a running
 * count of uncut grass. It answers lookups by index, by coordinates or by world position, plus the
 * neighbourhood queries used for cutting. Cell [i,j] sits at local (i,0,j), and world positions
 * differ from local ones only by ManualGameManger.OFFSET on z. ResetGrassAndCount and Clear each
 * act on every node at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbnormityGrid
{
    private GrassNode[,] nodes;

    private int w, h;
    private int maxW = 0;
    private int maxH = 0;
    private int minW = int.MaxValue;
    private int minH = int.MaxValue;

    public int LandWidth;
    public int LandHeight;

    public GrassNode CameraNode;
    public GrassNode CentreNode;

    /// <summary>
    /// Counts both Grass and CameraTag cells; InitGrassCount keeps the starting value for resets.
    /// </summary>
    public int GrassCount;
    public int InitGrassCount;

    public AbnormityGrid(List<int> blocks, int side,GameObject grassRoot)
    {
        w = side;
        h = side;
        nodes = new GrassNode[w, h];
        int grassLv=SingletonObj<GameManger>.Instance.MGameManger.GetCurrentGrassLv();

        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                Vector3 pos = new Vector3(i, 0, j);
                // blocks is read row-major at index i*side+j and must hold side*side codes.
                GrassNode.NodeType nType = (GrassNode.NodeType)blocks[i * side + j];
                nodes[i, j] = new GrassNode(this,grassRoot, nType, pos, i, j,grassLv);
                if (nType == GrassNode.NodeType.CameraTag)
                {
                    // With several CameraTag cells the last one scanned wins; with none,
                    // CameraNode stays null.
                    CameraNode = nodes[i, j];
                    
                }
                if(nType==GrassNode.NodeType.CameraTag || nType == GrassNode.NodeType.Grass)
                {
                    GrassCount++;
                    if(i>maxW)
                    {
                        maxW= i;
                    }
                    if(i<minW)
                    {
                        minW= i;
                    }
                    if(j>maxH)
                    {
                        maxH= j;
                    }
                    if(j<minH)
                    {
                        minH= j;
                    }
                }
                
            }
        }
        // LandWidth and LandHeight are index spans, not counts: grass in rows 2 to 5 gives 3, and
        // the centre row is 2+3/2=3. With no Grass or CameraTag cell, the min and max keep their
        // start values and the centre index falls outside the array.
        LandWidth = maxW - minW;
        LandHeight=maxH - minH;
        CentreNode = nodes[minW + LandWidth / 2, minH + LandHeight / 2];
        InitGrassCount=GrassCount;
    }

    public void ResetGrassAndCount()
    {
        GrassCount=InitGrassCount;
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                nodes[i, j].Reset();
            }
        }
    }

    public bool CheckAllCut()
    {
        return GrassCount<=0;
    }

    public void CutOne()
    {
        GrassCount--;
        // A count below zero is only logged and keeps falling.
        if(GrassCount<0)
        {
            Debug.LogError("wrong grass count");
        }
    }

    /// <summary>
    /// Scans the 3x3 block including the node itself, and sqrLength is a squared radius. Uncut
    /// cells pass via CalculateSqrLength and crystal cells via CalculateSqrLengthBox, so a crystal
    /// cell passing both tests is added twice.
    /// </summary>
    public List<GrassNode> GetNearbyGrass(GrassNode node,Vector2 pos,float sqrLength)
    {
         var lists= getNeibourhood(node, 1);
         var res= new List<GrassNode>();
         for(int i=0;i<lists.Count;i++)
         {
            if(!lists[i].IsCutDown && lists[i].CalculateSqrLength(pos)<=sqrLength)
            {
                res.Add(lists[i]);
            }
            if(lists[i].NType==GrassNode.NodeType.Crystal && lists[i].CalculateSqrLengthBox(pos)<=sqrLength)
            {
                res.Add(lists[i]);
            }
         }
         return res;
    }

    public GrassNode GetItem(Vector3 position,bool isLocal=false)
    {
        // Removes the OFFSET added to z when objects are placed. For example, world
        // (3.4,y,OFFSET+1.6) gives cell [3,2], and positions off the board return null.
        float z = isLocal?position.z:position.z - ManualGameManger.OFFSET;
        float x = position.x;
        x  = Mathf.RoundToInt(x);
        z = Mathf.RoundToInt(z);
        int i = Mathf.RoundToInt(x);
        int j = Mathf.RoundToInt(z);
        if (i < w && i >= 0 && j < h && j >= 0)
        {
            return nodes[i, j];
        }
        return null;
    }
    /// <summary>
    /// hollow drops every row and column offset smaller than it, not just the centre. With range 2
    /// and hollow 1, only offsets from {-2,-1,1,2} in both axes remain, 16 cells, skipping the
    /// whole middle row and column; hollow 0 includes the node itself.
    /// </summary>
    public List<GrassNode> getNeibourhood(GrassNode node,int range,int hollow=0)
    {
        List<GrassNode> lists = new List<GrassNode>();
        for (int i = -range; i <= range; i++)
        {
            if(Mathf.Abs(i)<hollow)continue; 
            for (int j = -range; j <= range; j++)
            {
                if(Mathf.Abs(j)<hollow)continue; 
                int x = node.x + i;
                int y = node.y + j;
                if (x < w && x >= 0 && y < h && y >= 0)
                {
                    lists.Add(nodes[x, y]);
                }
            }
        }
        return lists;
    }
    /// <summary>
    /// Slots are fixed: 0 to 3 hold the diagonals and 4 to 7 the straight neighbours. Off-board
    /// slots hold null, so the array is always 8 long.
    /// </summary>
    public GrassNode[] GetEightBourhood(GrassNode node)
    {
        GrassNode[] nodes = new GrassNode[8];
        nodes[0] = GetNode(node.x - 1, node.y - 1);
        nodes[1] = GetNode(node.x - 1, node.y + 1);
        nodes[2] = GetNode(node.x + 1, node.y + 1);
        nodes[3] = GetNode(node.x + 1, node.y - 1);
        nodes[4] = GetNode(node.x - 1, node.y);
        nodes[5] = GetNode(node.x + 1, node.y);
        nodes[6] = GetNode(node.x, node.y - 1);
        nodes[7] = GetNode(node.x, node.y + 1);
        return nodes;
    }

    /// <summary>
    /// A 1-based row-major index, as in Grid.GetNode; 0 and out-of-range numbers give null.
    /// </summary>
    public GrassNode GetNode(int num)
    {
        num--;
        int x = num / w;
        int y = num % w;
        if (x >= 0 && x < w && y >= 0 && y < w)
        {
            return nodes[x, y];
        }
        return null;
    }
    public GrassNode GetNode(int x,int y)
    {
        if (x >= 0 && x < w && y >= 0 && y < w)
        {
            return nodes[x, y];
        }
        return null;
    }
     int getDistance(GrassNode node, GrassNode n)
    {
        return Mathf.Abs(node.x - n.x) + Mathf.Abs(node.y - n.y);
    }
    float getSqrDistance(Vector2 p1,Vector2 p2)
    {
        return (p1-p2).sqrMagnitude;
    }

    internal void Clear()
    {
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                nodes[i, j].Clear();
            }
        }
    }
}
