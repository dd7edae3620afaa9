/*
 * Provides a Page subtype in the Book namespace that adds nothing to its base.
 */
using System.Xml.Serialization;
using UnityEngine;
using Castle;

namespace CyleTia.Book
{
	public class Entry : Page
	{
		public Entry ()
		{
		}
	}
}
