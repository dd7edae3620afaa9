/// <summary>
/// Numbering starts at 1, so HasSymbolAndMatch equals 3, the bitwise OR of HasSymbol and HasMatch.
/// </summary>
internal enum MatchState
{
	HasSymbol = 1,
	HasMatch,
	HasSymbolAndMatch
}
