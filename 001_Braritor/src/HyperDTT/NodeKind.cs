namespace Braritor.HyperDTT
{
	/// <summary>
	/// 模板片段类型
	/// </summary>
	internal enum NodeKind
	{
		Content     = 0,
		Declaration = 1,
		Expression  = 2,
		Script      = 3,
		Statement   = 4,
		Document    = 5,
	}

	/// <summary>
	/// 文档类型
	/// </summary>
	public enum DocumentKind
	{
		Script   = 0,
		Source   = 1,
		Assembly = 2,
		/// <summary>
		/// The document's source is written from its template (the kind of a script document).
		/// </summary>
		None = Script,
	}
}
