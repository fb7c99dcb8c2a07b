/// <summary>
/// Contract for a modifier holder: add one modifier or a list; remove one, by origin or by effect
/// type; read the list back.
/// </summary>
public interface IModifiable
{
	void AddModifier(Modificator mod);

	void AddModifiers(ModificatorList modList);

	void RemoveModifier(Modificator mod, bool force = false);

	void RemoveModifiers(CoreModel origin, bool force = false);

	void RemoveModifiers(ModificatorEffectType modType, bool force = false);

	ModificatorList GetModifiers();
}
