/*
 * Row of translations: a lookup key plus one text column per language code.
 */
using SimpleSQL;

namespace GalnoDor
{
	public class LocalizedText : DbTable
	{
		public string key { get; set; }
		public string es { get; set; }
		public string en { get; set; }
	}
}
