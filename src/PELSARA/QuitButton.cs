/*
 * Component whose Awake does nothing, adding no behaviour of its own.
 */
using UnityEngine;
namespace PELSARA
{
	public class QuitButton : MonoBehaviour
	{
		private void Awake()
		{
		}
	}
}
