/*
 * Small helpers for the import code: IsExceptionCritical decides which exceptions the insert and
 * delete fallbacks rethrow instead of swallowing, TrimParens strips square brackets, and
 * ByteBufferToString renders bytes as lowercase hex.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;

using System.ComponentModel.Design;


using System.Globalization;
using System.Diagnostics.CodeAnalysis;

using VSXtra.Shell;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;

namespace TalraRo.AzureXplorer.Import
{
  internal static class Utils
  {
    public static bool IsExceptionCritical(Exception e)
    {
      return e is System.Threading.ThreadAbortException
        || e is System.StackOverflowException
        || e is System.OutOfMemoryException
        || e is System.AccessViolationException;
    }

    public static string TrimParens(string name)
    {
      // Trim removes brackets only at the ends, so "[a]b]" becomes "a]b", and a null name throws.
      return name.Trim('[', ']');
    }
    
    public static string ByteBufferToString(byte[] buffer)
    {
      // Capacity is two hex digits per byte plus the prefix; for example, {0x0A, 0xFF} gives
      // "0x0aff".
      var sb = new System.Text.StringBuilder(@"0x", buffer.Length * 2 + 2);

      Array.ForEach(buffer, delegate(byte b)
      {
        sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
      });

      return sb.ToString();
    }
  }
}
