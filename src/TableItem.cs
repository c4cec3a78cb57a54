/*
 * Holds one serializable comment string, written by SetComment and read by GetComment, on top of
 * TableComment.
 */
using System;
using UnityEngine;

[Serializable]
public class TableItem : TableComment
{
 	[SerializeField]
    public string comment;

	
	public void SetComment(string comment)
	{
        this.comment = comment;
	}

    public string GetComment()
    {
        return comment;
    }
}
