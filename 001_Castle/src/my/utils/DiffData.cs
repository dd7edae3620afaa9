/*
 * Wraps an int array, its length, and a modified-flag array two entries longer.
 */
namespace my.utils
{
	internal class DiffData
	{
		internal int Length;
		internal int[] data;
		internal bool[] modified;
		internal DiffData(int[] initData)
		{
			this.data = initData;
			this.Length = initData.Length;
			this.modified = new bool[this.Length + 2];
		}
	}
}
