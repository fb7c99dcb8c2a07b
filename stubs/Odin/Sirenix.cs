// Stand-in for Odin Inspector (Sirenix): editor-only attributes, and the namespaces the game imports.
using System;

namespace Sirenix.OdinInspector
{
	/// <summary>
	/// These stubs drop every constructor argument; Odin's attributes keep them for the inspector
	/// to read.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ButtonAttribute : Attribute { public ButtonAttribute(string name = null) { } }
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class FoldoutGroupAttribute : Attribute { public FoldoutGroupAttribute(string groupName, float order = 0f) { } }
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, bool animate = true) { } }
}

namespace Sirenix.Serialization
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class OdinSerializeAttribute : Attribute { }
}

namespace Sirenix.Utilities
{
	public static class StringExtensions { }
}
