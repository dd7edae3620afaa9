namespace Castle
{
	/// <summary>
	/// Base for fonts and texts that can be checked for validity, for example before resolving an
	/// alias.
	/// </summary>
	public interface dtAliasable
	{
		bool isValid();
	} //end dtAliasable
}
