namespace bridenex.olcus.core.plugins
{
	/// <summary>
	/// Marks the plugins that every program declares by itself (system, math, string, console,
	/// file); PluginManager picks them by this interface.
	/// </summary>
	public interface IPluginInternalMarker
	{
	}
}
