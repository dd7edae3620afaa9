using System.Collections.Generic;

namespace my.utils
{
	/// <summary>
	/// Compares two sequences of ints and lists the runs where they differ: at StartA, deletedA
	/// items of A were replaced by insertedB items of B starting at StartB.
	/// </summary>
	public class Diff
	{
		public struct Item
		{
			public int StartA;
			public int StartB;
			public int deletedA;
			public int insertedB;
		}

		public static int[] DiffCharCodes(string text, bool ignoreCase)
		{
			if (text == null)
				text = string.Empty;
			if (ignoreCase)
				text = text.ToLowerInvariant();
			int[] codes = new int[text.Length];
			for (int i = 0; i < text.Length; i++)
				codes[i] = text[i];
			return codes;
		}

		public static Item[] DiffInt(int[] arrayA, int[] arrayB)
		{
			DiffData a = new DiffData(arrayA);
			DiffData b = new DiffData(arrayB);
			markChanges(a, b);
			return createItems(a, b);
		}

		/// <summary>
		/// Marks in each side's modified flags the items outside a longest common subsequence.
		/// </summary>
		private static void markChanges(DiffData a, DiffData b)
		{
			int[,] lcs = new int[a.Length + 1, b.Length + 1];
			for (int i = a.Length - 1; i >= 0; i--)
				for (int j = b.Length - 1; j >= 0; j--)
					lcs[i, j] = a.data[i] == b.data[j] ? lcs[i + 1, j + 1] + 1 : System.Math.Max(lcs[i + 1, j], lcs[i, j + 1]);

			int x = 0, y = 0;
			while (x < a.Length && y < b.Length)
			{
				if (a.data[x] == b.data[y])
				{
					x++;
					y++;
				}
				else if (lcs[x + 1, y] >= lcs[x, y + 1])
					a.modified[x++] = true;
				else
					b.modified[y++] = true;
			}
			while (x < a.Length)
				a.modified[x++] = true;
			while (y < b.Length)
				b.modified[y++] = true;
		}

		private static Item[] createItems(DiffData a, DiffData b)
		{
			List<Item> items = new List<Item>();
			int x = 0, y = 0;
			while (x < a.Length || y < b.Length)
			{
				if (x < a.Length && !a.modified[x] && y < b.Length && !b.modified[y])
				{
					x++;
					y++;
					continue;
				}
				int startA = x, startB = y;
				while (x < a.Length && a.modified[x])
					x++;
				while (y < b.Length && b.modified[y])
					y++;
				if (x > startA || y > startB)
					items.Add(new Item { StartA = startA, StartB = startB, deletedA = x - startA, insertedB = y - startB });
			}
			return items.ToArray();
		}
	}
}
