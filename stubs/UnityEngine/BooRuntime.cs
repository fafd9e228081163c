// Stand-in for Boo.Lang.Runtime.RuntimeServices (the Boo runtime that compiled UnityScript calls).
using System;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// null is false, a bool is itself, a number is true when not zero, anything else is true.
		public static bool ToBool(object value)
		{
			if (value == null) return false;
			if (value is bool) return (bool)value;
			if (IsNumber(value)) return Convert.ToDouble(value) != 0.0;
			return true;
		}

		// Null-safe value equality; numbers compare by value across numeric types.
		public static bool EqualityOperator(object lhs, object rhs)
		{
			if (ReferenceEquals(lhs, rhs)) return true;
			if (lhs == null || rhs == null) return false;
			if (IsNumber(lhs) && IsNumber(rhs))
			{
				if (lhs is decimal || rhs is decimal) return Convert.ToDecimal(lhs) == Convert.ToDecimal(rhs);
				return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
			}
			return lhs.Equals(rhs);
		}

		public static string op_Addition(string lhs, string rhs) { return string.Concat(lhs, rhs); }

		static bool IsNumber(object o)
		{
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return o.GetType().IsPrimitive || o is decimal;
				default:
					return false;
			}
		}
	}
}
