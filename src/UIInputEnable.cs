/*
 * Runs a subclass's per-frame Update_Impl only while enableInput is true, and fires the change
 * hooks only on real transitions.
 */
using UnityEngine;

public abstract class UIInputEnable : MonoBehaviour
{
	protected abstract void Update_Impl();

	bool _enableInput = true;

	public bool enableInput
	{
		get
		{
			return _enableInput;
		}
		set
		{
			if( value != _enableInput )
			{
				// The hooks run before the field is assigned, so inside them enableInput still
				// returns the old value.
				if( value )
					OnInputEnabled();
				else
					OnInputDisabled();
			}
			
			_enableInput = value;
		}
	}
	
	protected virtual void Update()
	{
		if( !enableInput )
			return;
		
		Update_Impl();
	}
	
	protected virtual void OnInputEnabled() {}
	protected virtual void OnInputDisabled() {}
}
