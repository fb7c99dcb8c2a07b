// Stand-in for ProCamera2D (Luis Pedro Fonseca): the namespace the game imports; the camera plug-in itself is not used.
namespace Com.LuisPedroFonseca.ProCamera2D
{
	public class ProCamera2D : UnityEngine.MonoBehaviour { }
}
