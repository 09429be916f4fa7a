namespace Sirenix.OdinInspector {
	/// <summary>
	/// The numbers are the sizes themselves, not indexes. Small is 0, so a default value selects
	/// it.
	/// </summary>
	public enum ButtonSizes
	{
		/// <summary>
		/// Constant style
		/// </summary>
		Small = 0,
		
		/// <summary>
		/// Constant style
		/// </summary>
		Medium = 22,

		/// <summary>
		/// Constant style
		/// </summary>
		Large = 31,

		/// <summary>
		/// Constant style
		/// </summary>
		Gigantic = 62
	}

	/// <summary>
	/// CompactBox is set to 0, so FoldoutButton is 1 and Box is 2.
	/// </summary>
	public enum ButtonStyle
	{
		/// <summary>
		/// Button has a compact box style..
		/// </summary>
		CompactBox = 0,

		/// <summary>
		/// Button has a foldout button style.
		/// </summary>
		FoldoutButton,

		/// <summary>
		/// Button has discrete box style.
		/// </summary>
		Box
	}
}
