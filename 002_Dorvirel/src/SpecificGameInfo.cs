using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorvirel
{
    /// <summary>
    /// Base class adding National Average table feature (for stats that have one!)
    /// </summary>
    public partial class SpecificGameInfo
    {
        #region Public Methods

        /// <summary>
        /// Returns false when the subclass has no table to fill; overrides return true once they
        /// have filled the rows and titles.
        /// </summary>
        public virtual bool UpdateTableData()
        {
            return false;
        }
        #endregion

        List<string> tablerow1;
        List<string> tablerow2;
        List<string> tablerow3;
        List<string> tablerow4;
        List<string> tablerow5;
        List<string> tablerow6;
        public List<string> row1 
        {
            get { return tablerow1; }
        }
        public List<string> row2
        {
            get { return tablerow2; }
        }
        public List<string> row3
        {
            get { return tablerow3; }
        }
        public List<string> row4
        {
            get { return tablerow4; }
        }
        public List<string> row5
        {
            get { return tablerow5; }
        }
        public List<string> row6
        {
            get { return tablerow6; }
        }

        public List<string> rows { get; set; } = new List<string>();
        /// <summary>
        /// Row headings. UpdateTableData appends to this list and never clears it, so each call
        /// adds six more titles.
        /// </summary>
        public List<string> titles { get; set; } = new List<string>();
        /// <summary>
        /// Six rows, one for each stat in the table. The overriding UpdateTableData replaces each
        /// row by index, so the list must keep at least six entries.
        /// </summary>
        public List<List<string>> rowstringlist { get; set; } = new List<List<string>>() { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };
        public string currentgame { get; set; }
        public bool stashedgametime { get; set; }

    }
}
