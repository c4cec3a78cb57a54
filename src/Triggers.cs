/*
 * Lets any component attach callbacks to the trigger and collision events of its GameObject
 * through a shared TriggerReaction component. The Setup extensions obtain that component with
 * GetOrCreate and append callbacks; the Unsetup and Clear ones act only when the component is not
 * null and a TriggerReaction already exists. TriggerReaction keeps separate lists for trigger
 * enter, trigger exit, collision enter and collision stay, invoking each in order of registration.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class TriggerExt
{
	public static void SetupTriggerReaction( this Component obj, Action<Collider> reactionIn, Action<Collider> reactionOut = null )
	{
		TriggerReaction triggerReaction = obj.GetOrCreate<TriggerReaction>();
		triggerReaction.Add( reactionIn, reactionOut );
	}

	public static void UnsetupTriggerReaction( this Component obj, Action<Collider> reactionIn, Action<Collider> reactionOut = null )
	{
		if( obj == null || obj.gameObject == null )
			return;
		TriggerReaction tr = obj.gameObject.GetComponent<TriggerReaction>();
		if( tr != null )
			tr.Remove( reactionIn, reactionOut );
	}

	public static void ClearTriggerReaction( this Component obj )
	{
		if( obj == null || obj.gameObject == null )
			return;
		TriggerReaction tr = obj.gameObject.GetComponent<TriggerReaction>();
		if( tr != null )
			tr.ClearReaction();
	}

	/// <summary>
	/// The second callback goes to collision stay, not exit.
	/// </summary>
	public static void SetupCollisionReaction( this Component obj, Action<Collision> reactionIn, Action<Collision> reactionStay = null )
	{
		TriggerReaction triggerReaction = obj.GetOrCreate<TriggerReaction>();
		triggerReaction.Add( reactionIn, reactionStay );
	}

	public static void UnsetupCollisionReaction( this Component obj, Action<Collision> reactionIn, Action<Collision> reactionStay = null )
	{
		if( obj == null || obj.gameObject == null )
			return;
		TriggerReaction tr = obj.gameObject.GetComponent<TriggerReaction>();
		if( tr != null )
			tr.Remove( reactionIn, reactionStay );
	}
}

public class TriggerReaction : MonoBehaviour
{
	List<Action<Collider>> reaction = new List<Action<Collider>>();
	List<Action<Collider>> reactionOnExit = new List<Action<Collider>>();
	List<Action<Collision>> collision = new List<Action<Collision>>();
	List<Action<Collision>> collisionStay = new List<Action<Collision>>();

	public void Add( Action<Collider> reaction, Action<Collider> reactionOnExit = null )
	{
		// The enter callback is always appended, duplicates included; the optional second one only
		// when non-null.
		this.reaction.Add( reaction );
		if( reactionOnExit != null )
			this.reactionOnExit.Add( reactionOnExit );
	}

	public void Remove( Action<Collider> reaction, Action<Collider> reactionOnExit = null )
	{
		// List.Remove drops only the first match, so a callback added twice needs two removals.
		this.reaction.Remove( reaction );
		if( reactionOnExit != null )
			this.reactionOnExit.Remove( reactionOnExit );
	}

	public void Add( Action<Collision> reaction, Action<Collision> reactionOnStay = null )
	{
		collision.Add( reaction );
		if( reactionOnStay != null )
			collisionStay.Add( reactionOnStay );
	}

	public void Remove( Action<Collision> reaction, Action<Collision> reactionOnStay = null )
	{
		collision.Remove( reaction );
		if( reactionOnStay != null )
			collisionStay.Remove( reactionOnStay );
	}

	public void ClearReaction()
	{
		// Only trigger-enter callbacks are cleared; exit callbacks stay registered.
		reaction.Clear();
	}

	public void ClearCollision()
	{
		// Only collision-enter callbacks are cleared; stay callbacks remain.
		collision.Clear();
	}

	void OnTriggerEnter( Collider trigger )
	{
		// Trigger callbacks also run from a snapshot, so one added during dispatch first fires on
		// the next event.
		foreach( Action<Collider> a in reaction.ToArray() )
			a( trigger );
	}

	void OnTriggerExit( Collider trigger )
	{
		foreach( Action<Collider> a in reactionOnExit.ToArray() )
			a( trigger );
	}

	void OnCollisionEnter( Collision info )
	{
		// These loop over a copy, so a callback may change the list during collision enter or
		// stay.
		foreach( Action<Collision> a in collision.ToArray() )
			a( info );
	}

	void OnCollisionStay( Collision info )
	{
		foreach( Action<Collision> a in collisionStay.ToArray() )
			a( info );
	}
}
