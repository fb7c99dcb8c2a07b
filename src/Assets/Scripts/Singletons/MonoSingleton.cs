using UnityEngine;

/// <summary>
/// Base of the game's managers: one live instance per type, found in the scene or created on first access.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	#region VARIABLES

	private static T pInstance;

	#endregion

	#region PROPERTIES

	/// <summary>The instance: the registered one, else the one in the scene, else a new one on its own object, kept across scene loads.</summary>
	public static T Instance
	{
		get
		{
			if (pInstance != null)
			{
				return pInstance;
			}
			pInstance = Object.FindObjectOfType<T>();
			if (pInstance == null)
			{
				GameObject owner = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(owner);
				pInstance = owner.AddComponent<T>();
			}
			return pInstance;
		}
	}

	#endregion

	#region UNITY

	protected virtual void Awake()
	{
		if (pInstance != null && pInstance != this)
		{
			Debug.LogWarning(string.Format("Second instance of {0} destroyed", typeof(T).Name));
			Destroy(gameObject);
			return;
		}
		pInstance = (T)this;
		OnSingletonAwake();
	}

	/// <summary>Called once, when this instance becomes the singleton.</summary>
	protected virtual void OnSingletonAwake()
	{
	}

	public virtual void OnDestroy()
	{
		if (pInstance == this)
		{
			pInstance = null;
		}
	}

	#endregion
}
