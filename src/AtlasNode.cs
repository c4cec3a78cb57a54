/*
 * Packs rectangles into an area with a binary tree. A leaf is either free or locked by one rect of
 * exactly its size, and an inner node splits its area in two. Insert searches depth first and
 * returns the node covering the placed area, or null if nothing fits. Extend grows the root while
 * keeping earlier placements.
 */
using System;
using UnityEngine;

public class AtlasNode
{
	AtlasNode _child0;
	AtlasNode _child1;

	bool _locked;

	Rect _rect;
	public AtlasNode(Rect rect)
	{
		_rect = rect;
	}

	public Rect Rect
	{
		get { return _rect; }
	}

	public AtlasNode Insert(Rect rect)
	{
		if(_child0 != null && _child1 != null)
		{
			var result = _child0.Insert(rect);
			if(result != null)
				return result;
			return _child1.Insert(rect);
		}
		
		if(_locked)
		{
			return null;
		}
		
		if(_rect.width < rect.width || _rect.height < rect.height)
		{
			return null;
		}
		
		if(_rect.width == rect.width && _rect.height == rect.height)
		{
			_locked = true;
			return this;
		}
		
		int w = (int)(_rect.width - rect.width);
		int h = (int)(_rect.height - rect.height);
		
		Rect r0, r1;
		// Splits along the axis with more leftover space. For example, a 100x40 node and a 30x20
		// rect give w=70 > h=20, so the children are 30x40 and 70x40. The 30x40 child then splits
		// into two 30x20 nodes and the first is locked.
		if(w > h)
		{
			r0 = new Rect(_rect.x, _rect.y, rect.width, _rect.height);
			r1 = new Rect(_rect.x + rect.width, _rect.y, _rect.width - rect.width, _rect.height);
		}
		else
		{
			r0 = new Rect(_rect.x, _rect.y, _rect.width, rect.height);
			r1 = new Rect(_rect.x, _rect.y + rect.height, _rect.width, _rect.height - rect.height);
		}
		
		_child0 = new AtlasNode(r0);
		_child1 = new AtlasNode(r1);
		
		return _child0.Insert(rect);
	}
	
	/// <summary>
	/// Returns a larger root whose area first reserves this node's rect at its origin and then
	/// places this subtree in that reserved node.
	/// </summary>
	public AtlasNode Extend(Rect rect)
	{
		if(rect.width < _rect.width || rect.height < _rect.height)
			throw new ArgumentException("Extension rectangle can't be less than _rect");

		var newNode = new AtlasNode(rect);
		if(_child0 != null || _child0 != null || _locked)
		{
			var reserved = newNode.Insert(_rect);
			reserved._child0 = _child0;
			reserved._child1 = _child1;
			reserved._locked = _locked;
		}
		
		return newNode;
	}
}
