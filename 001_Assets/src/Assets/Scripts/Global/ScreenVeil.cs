/*
 * Covers an area with UI blocks cloned from templates and keeps them in a binary tree of
 * rectangles, where each leaf owns one block sized to its rectangle. Create spawns one block over
 * the whole area. Cut splits leaves until a sub-rectangle is a leaf of its own, then gives it a
 * block of the requested type. While Create is replacing an existing tree, despawned blocks are
 * queued rather than destroyed. The queue is flushed when a newly spawned ScreenVeilBlock reports
 * its Start, so the old veil stays in place until the new one is live.
 */
using System.Collections.Generic;

using UnityEngine;

using GameCommon.Data;


public class ScreenVeil : MonoBehaviour
{
    /// <summary>
    /// Indexed by the type argument of Create and Cut; each spawned block is a child clone of one
    /// of these.
    /// </summary>
    public GameObject[] BlockTemplates;
    public void Clear()
    {
        if (_root != null)
        {
            DestroyNode(_root);
            _root = null;
        }
    }
    /// <summary>
    /// When a tree already exists, the pending list is set before Clear, so every old block is
    /// queued instead of destroyed at once.
    /// </summary>
    public void Create(Vector2i pos, Vector2i size, int type = 0)
    {
        if (_root != null)
        {
            _destroyPendingBlocks = new List<GameObject>();
            Clear();
        }
        _root = CreateNode(pos, size, type);
    }
    /// <summary>
    /// Example: with a root at (0,0) size (100,100), cutting pos (20,30) size (40,50) splits at
    /// Y=30 and keeps Child1, then splits at Y=80 and keeps Child0. It then splits at X=20 and
    /// X=60, ending on a leaf at (20,30) size (40,50). Returns null when the region crosses an
    /// existing split line, because FindNode stops there.
    /// </summary>
    public GameObject Cut(Vector2i pos, Vector2i size, int type)
    {
        // 領域と重なる、適当なノードを探す
        var node = FindNode(_root, pos, size);
        if (node == null)
        {
            return null;
        }

        // 必要なだけ分断する
        // この時Y軸の処理を優先したほうが少しだけ無駄ノードが少なく済む
        if (node.Pos.Y < pos.Y)
        {
            DivideNode(node, 2, pos.Y, node.BlockType, node.BlockType);
            node = node.Child1;
        }
        if (node.Pos.Y + node.Size.Y > pos.Y + size.Y)
        {
            DivideNode(node, 2, pos.Y + size.Y, node.BlockType, node.BlockType);
            node = node.Child0;
        }
        if (node.Pos.X < pos.X)
        {
            DivideNode(node, 1, pos.X, node.BlockType, node.BlockType);
            node = node.Child1;
        }
        if (node.Pos.X + node.Size.X > pos.X + size.X)
        {
            DivideNode(node, 1, pos.X + size.X, node.BlockType, node.BlockType);
            node = node.Child0;
        }

        // ブロック更新
        if (node.BlockType != type)
        {
            // A leaf that already has the wanted type keeps its block; otherwise the block is
            // replaced and the type recorded.
            DespawnBlock(node.Block);
            node.Block = SpawnBlock(type, node.Pos, node.Size);
            node.BlockType = type;
        }

        // 固有で管理したければここでも扱うことができる
        return node.Block;
    }

    // 埋まっている木構造
    class Node
    {
        // 親のことは一切かかない前提
        public Vector2i Pos;
        public Vector2i Size;
        public GameObject Block;
        public int BlockType;
        /// <summary>
        /// 0 marks a leaf, 1 a split on X and 2 a split on Y; FindNode and DivideNode both depend
        /// on these values.
        /// </summary>
        public int DivideAxis;
        /// <summary>
        /// Absolute coordinate of the split line; Child0 holds the side before it and Child1 the
        /// side from it onward.
        /// </summary>
        public int DivideValue;
        public Node Child0;
        public Node Child1;
    }

    private Node _root;
    /// <summary>
    /// Non-null only between a replacing Create and the next OnBlockStart; while it is set,
    /// DespawnBlock queues into it.
    /// </summary>
    private List<GameObject> _destroyPendingBlocks;

    Node CreateNode(Vector2i pos, Vector2i size, int type)
    {
        return new Node()
        {
            Pos = pos,
            Size = size,
            Block = SpawnBlock(type, pos, size),
            BlockType = type
        };
    }

    void DestroyNode(Node node)
    {
        if (node.Block != null)
        {
            DespawnBlock(node.Block);
        }
        if (node.Child0 != null)
        {
            DestroyNode(node.Child0);
        }
        if (node.Child1 != null)
        {
            DestroyNode(node.Child1);
        }
    }

    /// <summary>
    /// Turns a leaf into an inner node: its block is despawned and each child spawns its own block,
    /// sized so the two extents add up to the parent's along the split axis. Cut passes the
    /// parent's BlockType for both sides, so a split alone changes no type.
    /// </summary>
    void DivideNode(Node node, int axis, int value, int type0, int type1)
    {
        DespawnBlock(node.Block);
        node.DivideAxis = axis;
        node.DivideValue = value;
        node.Block = null;
        if (axis == 1)   // Xで切って0を左側に1を右側にする
        {
            node.Child0 = CreateNode(
                node.Pos,
                new Vector2i(node.DivideValue - node.Pos.X, node.Size.Y),
                type0);
            node.Child1 = CreateNode(
                new Vector2i(node.DivideValue, node.Pos.Y),
                new Vector2i(node.Pos.X + node.Size.X - node.DivideValue,
                    node.Size.Y),
                type1);
        }
        else   // Yで切って0を上側に1を下側にする
        {
            node.Child0 = CreateNode(
                node.Pos,
                new Vector2i(node.Size.X, node.DivideValue - node.Pos.Y),
                type0);
            node.Child1 = CreateNode(
                new Vector2i(node.Pos.X, node.DivideValue),
                new Vector2i(node.Size.X,
                    node.Pos.Y + node.Size.Y - node.DivideValue),
                type1);
        }
    }

    /// <summary>
    /// Descends only while the region lies fully on one side of a split and returns the leaf
    /// reached, or null when the region straddles a split line.
    /// </summary>
    Node FindNode(Node node, Vector2i pos, Vector2i size)
    {
        switch (node.DivideAxis)
        {
            case 0:
                return node;
            case 1:
                if (pos.X + size.X <= node.DivideValue)
                {
                    return FindNode(node.Child0, pos, size);
                }
                if (pos.X >= node.DivideValue)
                {
                    return FindNode(node.Child1, pos, size);
                }
                break;
            case 2:
                if (pos.Y + size.Y <= node.DivideValue)
                {
                    return FindNode(node.Child0, pos, size);
                }
                if (pos.Y >= node.DivideValue)
                {
                    return FindNode(node.Child1, pos, size);
                }
                break;
        }
        return null;
    }

    /// <summary>
    /// The block becomes a child of this object, placed at pos in local coordinates, with its
    /// widget's width and height set to size.
    /// </summary>
    GameObject SpawnBlock(int type, Vector2i pos, Vector2i size)
    {
        var block = NGUITools.AddChild(gameObject, BlockTemplates[type]);
        block.SetActive(true);

        var widget = block.GetComponent<UIWidget>();
        widget.CreatePanel();
        widget.transform.localPosition = new Vector3(pos.X, pos.Y, 0);
        widget.width = size.X;
        widget.height = size.Y;

        return block;
    }

    void DespawnBlock(GameObject go)
    {
        if (_destroyPendingBlocks != null)
        {
            _destroyPendingBlocks.Add(go);
        }
        else
        {
            Destroy(go);
        }
    }

    /// <summary>
    /// The block argument is not used; any block's Start flushes the whole queue, after which
    /// despawns destroy immediately again.
    /// </summary>
    internal void OnBlockStart(ScreenVeilBlock block)
    {
        if (_destroyPendingBlocks != null)
        {
            foreach (var block2 in _destroyPendingBlocks)
            {
                Destroy(block2);
            }
            _destroyPendingBlocks = null;
        }
    }
}
