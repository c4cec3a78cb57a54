/*
 * Gives each MonoBehaviour type T one lazily found or created instance through a static property,
 * kept across scene loads, and stops handing it out once an instance is destroyed.
 */
using UnityEngine;

namespace Analytics
{
	/**
	* Description:
	* Create a singleton by inheriting from this class.
	*/
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		#region Member Variables

		static private T s_Instance = null;
		/// <summary>
		/// Static fields are separate for each type T; once OnDestroy sets this, Instance returns
		/// null for the rest of the run.
		/// </summary>
		static private bool s_IsDestroyed = false;

		#endregion

		#region Class Methods

		static public T Instance
		{
			get
			{
				if (s_IsDestroyed) 
					return null;

				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType(typeof(T)) as T;

					if (s_Instance == null)
					{
						GameObject obj = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(obj);
						// Only reached when no T exists in the loaded scenes.
						s_Instance = obj.AddComponent(typeof(T)) as T;
					}
				}
				
				return s_Instance;
			}
		}

		protected virtual void OnDestroy()
		{
            if (s_Instance)
            {
			    Destroy(s_Instance);
            }
            s_Instance = null;
			s_IsDestroyed = true;
		}

		#endregion
	}
}
