// Stand-in for SimpleSQL's untyped query result (SimpleDataTable of SimpleDataRows) and its Table<T>() query.
using System;
using System.Collections.Generic;

namespace SimpleSQL
{
    public class SimpleDataTable
    {
        public List<string> columns = new List<string>();
        public List<SimpleDataRow> rows = new List<SimpleDataRow>();
    }

    public class SimpleDataRow
    {
        public List<object> fields = new List<object>();

        public object this[int index]
        {
            get { return fields[index]; }
        }
    }

    // The rows of a table, filtered in memory.
    public class TableQuery<T>
    {
        private readonly List<T> m_rows;

        public TableQuery(List<T> rows)
        {
            m_rows = rows;
        }

        public TableQuery<T> Where(Func<T, bool> predicate)
        {
            return new TableQuery<T>(m_rows.FindAll(r => predicate(r)));
        }

        public int Count()
        {
            return m_rows.Count;
        }
    }
}
