using System.Collections.Generic;

namespace Dorvirel
{
	public partial class SpecificGameInfo
	{
		public virtual List<string> GetTitles()
		{
			return titles;
		}
		
		/// <summary>
		/// Rows are numbered from 1, so rows 1 to 6 map to rowstringlist[0] to [5].
		/// </summary>
		public virtual List<string> GetRowData(int rownumber)
		{
			return rowstringlist[rownumber - 1];
		}

	}
}
