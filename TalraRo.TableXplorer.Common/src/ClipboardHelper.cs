/*
 * Turns ListView columns and items into delimited text, either comma-separated or tab-separated.
 * Both public methods hand one shared routine a per-value writer and a delimiter. That routine
 * writes the header texts on the first line, then one line per item with each subitem passed
 * through the writer.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common
{
    class ClipboardHelper
    {
        private static void WriteCsvValue(StringWriter writer, string value)
        {
            // Null or empty values write nothing, so the row shows only the delimiters around the
            // gap.
            if (string.IsNullOrEmpty(value))
                return;

            // A space, comma, quote or line break forces quoting, and inner quotes are doubled:
            // the value a"b becomes "a""b".
            bool needsQuotes = (value.IndexOfAny(new[] { ' ', ',', '"', '\r', '\n' }) >= 0);

            if (needsQuotes)
                writer.Write("\"");

            writer.Write(needsQuotes ? value.Replace("\"", "\"\"") : value);

            if (needsQuotes)
                writer.Write("\"");
        }

        private static void WriteTabSeparatedValue(StringWriter writer, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;

            // Only a tab forces quotes here, and inner quote characters are written unchanged.
            bool needsQuotes = (value.IndexOf('\t') >= 0);

            if (needsQuotes)
                writer.Write("\"");

            writer.Write(value);

            if (needsQuotes)
                writer.Write("\"");
        }

        public static string GetCsvData(ColumnHeader[] columns, ListViewItem[] items)
        {
            return GetClipboardData(columns, items, WriteCsvValue, ",");
        }

        public static string GetTabData(ColumnHeader[] columns, ListViewItem[] items)
        {
            return GetClipboardData(columns, items, WriteTabSeparatedValue, "\t");
        }

        private static string GetClipboardData(ColumnHeader[] columns, ListViewItem[] items, Action<StringWriter, string> action, string delimiter)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            using (StringWriter sw = new StringWriter(result))
            {
                // Write columns
                for (int i = 0; i < columns.Length; i++)
                {
                    if (i > 0)
                        sw.Write(delimiter);

                    // Header texts skip the value writer, so they are never quoted or escaped in
                    // either format.
                    sw.Write(columns[i].Text);
                }
                sw.WriteLine();

                // Write items
                foreach (ListViewItem item in items)
                {
                    // Each row's width follows that item's subitem count, not the column count, so
                    // rows may be shorter or longer than the header.
                    for (int i = 0; i < item.SubItems.Count; i++)
                    {
                        if (i > 0)
                            sw.Write(delimiter);

                        action(sw, item.SubItems[i].Text);
                    }
                    sw.WriteLine();
                }
            }

            return result.ToString();
        }
    }
}
