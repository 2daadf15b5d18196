using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// The story variables of a save (integers, 0 when unset), kept as JSON in the save data.
	/// Assign: "name = value", "name += value", "name -= value".
	/// Compare: "value OP value" (==, !=, >=, <=, >, <) or "value" (not 0), joined by && and ||.
	/// A value is a whole number or a variable name.
	/// </summary>
	public class Expressions
	{
		private static readonly string[] CompareOperators = { "==", "!=", ">=", "<=", ">", "<" };

		private Dictionary<string, int> m_values = new Dictionary<string, int>();

		public void Assign(string expression)
		{
			int idx = expression.IndexOf('=');
			if (idx <= 0)
			{
				Debug.LogWarning("Expressions: cannot assign " + expression);
				return;
			}

			char op = expression[idx - 1];
			string name = expression.Substring(0, (op == '+' || op == '-') ? idx - 1 : idx).Trim();
			int value = Value(expression.Substring(idx + 1));
			if (op == '+')
				value = Value(name) + value;
			else if (op == '-')
				value = Value(name) - value;
			m_values[name] = value;
		}

		public bool Compare(string expression)
		{
			foreach (string any in expression.Split(new string[] { "||" }, System.StringSplitOptions.None))
			{
				bool passed = true;
				foreach (string all in any.Split(new string[] { "&&" }, System.StringSplitOptions.None))
					passed = passed && CompareOne(all);
				if (passed)
					return true;
			}
			return false;
		}

		private bool CompareOne(string expression)
		{
			if (expression.Trim().Length == 0)
				return true;

			foreach (string op in CompareOperators)
			{
				int idx = expression.IndexOf(op);
				if (idx < 0)
					continue;

				int left = Value(expression.Substring(0, idx));
				int right = Value(expression.Substring(idx + op.Length));
				switch (op)
				{
					case "==": return left == right;
					case "!=": return left != right;
					case ">=": return left >= right;
					case "<=": return left <= right;
					case ">": return left > right;
					default: return left < right;
				}
			}
			return Value(expression) != 0;
		}

		private int Value(string token)
		{
			token = token.Trim();
			int value;
			if (int.TryParse(token, out value))
				return value;
			m_values.TryGetValue(token, out value);
			return value;
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(m_values);
		}

		public void FromJson(string json)
		{
			m_values = string.IsNullOrEmpty(json) ? new Dictionary<string, int>() : JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
		}
	}
}
