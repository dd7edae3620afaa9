/*
 * Three compression block kinds with fixed numeric values 0, 1 and 2.
 */
namespace Unity.IO.Compression
{
	enum BlockType
	{
		Uncompressed = 0,
		Static       = 1,
		Dynamic      = 2
	}
}
