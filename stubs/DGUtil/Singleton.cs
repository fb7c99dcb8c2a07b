// Stand-in for DG.Util (a Demigiant utility package): the generic singleton accessor the game uses for its bug reporter.
namespace DG.Util
{
	/// <summary>Plain singleton holder: one instance of T, found in the scene or created from its (placeholder) prefab on first access.</summary>
	public class Singleton<T> where T : UnityEngine.Component
	{
		static T pInstance;
		public static T Instance
		{
			get
			{
				if (pInstance == null) pInstance = UnityEngine.Object.FindObjectOfType<T>() ?? UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>(typeof(T).Name)).GetComponent<T>();
				return pInstance;
			}
		}
	}
}
