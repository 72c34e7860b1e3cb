// Small replacement of FlexFramework.Excel, not its code: a workbook's sheets, rows and cell texts,
// with the reading of the .xlsx file handed on to ExcelDataReader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class WorkBook
    {
        readonly Dictionary<string, WorkSheet> _sheets = new Dictionary<string, WorkSheet>();

        // ExcelDataReader asks for code page 1252, which .NET provides only once registered.
        static WorkBook() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);

        public WorkBook(byte[] data)
        {
            using var reader = ExcelReaderFactory.CreateReader(new MemoryStream(data));
            do
            {
                var rows = new List<Row>();
                while (reader.Read())
                {
                    var cells = new Cell[reader.FieldCount];
                    for (int i = 0; i < cells.Length; i++)
                        cells[i] = new Cell(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                    rows.Add(new Row(cells));
                }
                _sheets[reader.Name] = new WorkSheet(rows);
            } while (reader.NextResult());
        }

        public WorkSheet this[string sheetName] => _sheets[sheetName];
    }

    public class WorkSheet
    {
        public WorkSheet(List<Row> rows) { Rows = rows; }
        public IEnumerable<Row> Rows { get; }
    }

    public class Row
    {
        readonly Cell[] _cells;
        public Row(Cell[] cells) { _cells = cells; }
        /// <summary>A column past the last one read is an empty cell.</summary>
        public Cell this[int column] => column < _cells.Length ? _cells[column] : new Cell("");
    }

    public class Cell
    {
        public Cell(string text) { Text = text; }
        public string Text { get; }
    }

    /// <summary>Sheet rows, counted from 0, that are not records (such as the header).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(params int[] ignore) { Ignore = ignore; }
        public int[] Ignore { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(int column) { Column = column; }
        public int Column { get; }
    }
}
