using System.Collections.Generic;

namespace Dorvirel
{
	internal class SpecificGameInfo
	{
		protected List<string> titles = new List<string>();
		protected List<string>[] rowstringlist = new List<string>[10];

		/// <summary>
		/// The base version has no data to load and always reports success. Subclasses fill the
		/// titles and rows.
		/// </summary>
		public virtual bool UpdateTableData()
		{
			bool success = true;

			return true;
		}
						
		public virtual List<string> GetTitles()
		{
			return titles;
		}
		
		/// <summary>
		/// Rows are numbered from 1, so rows 1 to 10 map to slots 0 to 9.
		/// </summary>
		public virtual List<string> GetRowData(int rownumber)
		{
			return rowstringlist[rownumber - 1];
		}

	}
}
