// Part of the stand-in for WMI (System.Management): a WQL "SELECT * | p1, p2 FROM Class [WHERE condition]" parsed into
// the class, the selected properties and a test of the condition (=, !=, <>, <, >, <=, >=, IS [NOT] NULL, AND, OR, NOT,
// brackets; strings in '' or "", numbers, TRUE, FALSE), compared as WMI does (strings without regard to case).
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal class WqlQuery
    {
        private static readonly Regex _Token = new Regex(@"\s*(?:('[^']*'|""[^""]*"")|(<=|>=|<>|!=|[=<>(),*])|([^\s=<>!(),*'""]+))");
        private readonly List<string> _Tokens = new List<string>();
        private int _Position;

        internal WqlQuery(string query)
        {
            for (Match match = _Token.Match(query); match.Success && match.Length > 0; match = match.NextMatch())
            {
                _Tokens.Add(match.Value.Trim());
            }

            Expect("SELECT");
            if (!Accept("*"))
            {
                PropertyNames = new List<string>();
                do
                {
                    PropertyNames.Add(Next());
                }
                while (Accept(","));
            }

            Expect("FROM");
            ClassName = Next();
            Matches = Accept("WHERE") ? ParseOr() : (o => true);
            if (_Position < _Tokens.Count)
            {
                throw new ArgumentException($"Invalid query: unexpected \"{_Tokens[_Position]}\"");
            }
        }

        internal string ClassName { get; }

        internal List<string> PropertyNames { get; }

        internal Predicate<ManagementBaseObject> Matches { get; }

        private Predicate<ManagementBaseObject> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("OR"))
            {
                var first = left;
                var second = ParseAnd();
                left = o => first(o) || second(o);
            }

            return left;
        }

        private Predicate<ManagementBaseObject> ParseAnd()
        {
            var left = ParseUnary();
            while (Accept("AND"))
            {
                var first = left;
                var second = ParseUnary();
                left = o => first(o) && second(o);
            }

            return left;
        }

        private Predicate<ManagementBaseObject> ParseUnary()
        {
            if (Accept("NOT"))
            {
                var inner = ParseUnary();
                return o => !inner(o);
            }

            if (Accept("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }

            string property = Next();
            if (Accept("IS"))
            {
                bool not = Accept("NOT");
                Expect("NULL");
                return o => (Value(o, property) == null) != not;
            }

            string op = Next();
            string literal = Next();
            return o => Compare(Value(o, property), op, literal);
        }

        private static object Value(ManagementBaseObject instance, string property)
        {
            return instance.Properties.Find(property)?.Value;
        }

        private static bool Compare(object value, string op, string literal)
        {
            if (value == null || literal.Equals("NULL", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            int order;
            if (literal[0] == '\'' || literal[0] == '"')
            {
                order = String.Compare(Convert.ToString(value, CultureInfo.InvariantCulture), literal.Substring(1, literal.Length - 2), StringComparison.OrdinalIgnoreCase);
            }
            else if (Boolean.TryParse(literal, out bool flag))
            {
                order = Convert.ToBoolean(value).CompareTo(flag);
            }
            else
            {
                order = Convert.ToDecimal(value, CultureInfo.InvariantCulture).CompareTo(Decimal.Parse(literal, CultureInfo.InvariantCulture));
            }

            switch (op)
            {
                case "=": return order == 0;
                case "!=":
                case "<>": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                case ">=": return order >= 0;
                default: throw new ArgumentException($"Invalid query: unknown operator \"{op}\"");
            }
        }

        private string Next()
        {
            if (_Position >= _Tokens.Count)
            {
                throw new ArgumentException("Invalid query: unexpected end");
            }

            return _Tokens[_Position++];
        }

        private bool Accept(string token)
        {
            if (_Position < _Tokens.Count && _Tokens[_Position].Equals(token, StringComparison.OrdinalIgnoreCase))
            {
                _Position++;
                return true;
            }

            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
            {
                throw new ArgumentException($"Invalid query: \"{token}\" expected");
            }
        }
    }
}
