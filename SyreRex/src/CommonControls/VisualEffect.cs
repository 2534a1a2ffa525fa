namespace SyreRex.CommonControls
{
	/// <summary>
	/// Shadow drawn around painted text: none, or embossed (light above, dark below).
	/// </summary>
	public enum VisualEffect
	{
		None,
		Emboss
	}
}
