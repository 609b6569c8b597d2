/*
 * Holds one row's column values in order as untyped objects.
 */
using System.Collections.Generic;

namespace jp.torlatix.sql
{
    public class Row
    {
        public List<object> Columns { get; set; }
    }
}
