/// <summary>
/// Settings for a visual effect. The constructor defaults are loop 0, white colour, a duration of
/// 0.5, destroy on terminate, empty text and the back layer.
/// </summary>
public struct VisualFXParams
{
	public int							loop;
	public UnityEngine.Color			color;
	public float						duration;
	public bool							destroyOnTerminate;
	public string						text;
	public VisualEffectLayer			layer;

	public VisualFXParams(float duration = 0.5f) {
		this.loop = 0;
		this.color = UnityEngine.Color.white;
		this.duration = duration;
		this.destroyOnTerminate = true;
		this.text = string.Empty;
		this.layer = VisualEffectLayer.Back;
	}
}
