// The $filter expressions of the Table service (comparisons joined by and, or, not, in parentheses) evaluated on stored entities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;

namespace TalraRo.Stubs.AtomTableServer
{
	class Filter
	{
		static readonly Regex Token = new Regex(@"\s*(?:(?<s>(?:datetime|guid|X|binary)?'(?:[^']|'')*')|(?<n>-?\d+(?:\.\d+)?(?:[eE][+-]?\d+)?[LlDdMm]?)|(?<p>[()])|(?<w>[A-Za-z_][A-Za-z0-9_]*))");
		readonly List<string> tokens = new List<string>();
		int pos;
		Func<Entity, bool> root;

		public Filter(string text)
		{
			var at = 0;
			while (at < text.Length)
			{
				var m = Token.Match(text, at);
				if (!m.Success || m.Index != at)
				{
					if (text.Substring(at).Trim().Length == 0) break;
					throw Invalid();
				}
				tokens.Add(m.Value.Trim());
				at += m.Length;
			}
			root = Or();
			if (pos != tokens.Count) throw Invalid();
		}

		public bool Matches(Entity e) { return root(e); }

		static Exception Invalid()
		{
			return new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", "The query filter is not valid.");
		}

		string Peek() { return pos < tokens.Count ? tokens[pos] : null; }
		string Next() { if (pos >= tokens.Count) throw Invalid(); return tokens[pos++]; }
		bool Accept(string word)
		{
			if (string.Equals(Peek(), word, StringComparison.OrdinalIgnoreCase)) { pos++; return true; }
			return false;
		}

		Func<Entity, bool> Or()
		{
			var left = And();
			while (Accept("or")) { var l = left; var r = And(); left = e => l(e) || r(e); }
			return left;
		}

		Func<Entity, bool> And()
		{
			var left = Unary();
			while (Accept("and")) { var l = left; var r = Unary(); left = e => l(e) && r(e); }
			return left;
		}

		Func<Entity, bool> Unary()
		{
			if (Accept("not")) { var inner = Unary(); return e => !inner(e); }
			if (Accept("("))
			{
				var inner = Or();
				if (!Accept(")")) throw Invalid();
				return inner;
			}
			var left = Operand();
			var op = Next().ToLowerInvariant();
			var right = Operand();
			return e =>
			{
				var a = left(e);
				var b = right(e);
				if (a == null || b == null || a.GetType() != b.GetType()) return false;
				var c = a is string ? string.CompareOrdinal((string)a, (string)b) : a.CompareTo(b);
				switch (op)
				{
					case "eq": return c == 0;
					case "ne": return c != 0;
					case "gt": return c > 0;
					case "ge": return c >= 0;
					case "lt": return c < 0;
					case "le": return c <= 0;
				}
				throw Invalid();
			};
		}

		/// <summary>A property of the entity (null when it has none) or a literal.</summary>
		Func<Entity, IComparable> Operand()
		{
			var t = Next();
			if (t.EndsWith("'", StringComparison.Ordinal))
			{
				var q = t.IndexOf('\'');
				var text = t.Substring(q + 1, t.Length - q - 2).Replace("''", "'");
				IComparable literal;
				switch (t.Substring(0, q))
				{
					case "datetime": literal = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Utc); break;
					case "guid": literal = new Guid(text).ToString(); break;
					case "X":
					case "binary": literal = BitConverter.ToString(Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray()); break;
					default: literal = text; break;
				}
				return e => literal;
			}
			if (char.IsDigit(t[0]) || t[0] == '-')
			{
				var number = (IComparable)double.Parse(t.TrimEnd('L', 'l', 'D', 'd', 'M', 'm'), CultureInfo.InvariantCulture);
				return e => number;
			}
			if (t == "true" || t == "false")
			{
				var flag = (IComparable)(t == "true");
				return e => flag;
			}
			if (t == "PartitionKey") return e => e.PartitionKey;
			if (t == "RowKey") return e => e.RowKey;
			if (t == "Timestamp") return e => e.Timestamp;
			return e =>
			{
				var p = e.Properties.FirstOrDefault(x => x.Name == t);
				return p == null ? null : Program.Typed(p.Type, p.Value);
			};
		}
	}
}
