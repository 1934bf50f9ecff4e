using System;

namespace ExpressionParser
{
	/// <summary>
	/// Base for named operands. ToString gives only the name, so the value never appears in the
	/// text form.
	/// </summary>
	public abstract class Operand : IOperand
	{
		protected string m_szVarName = "";
		protected object m_VarValue = null;

		public Operand(string szVarName, object varValue)
		{
			m_szVarName = szVarName;
			m_VarValue = varValue;
		}

		/// <summary>
		/// Leaves Value null until the setter or ExtractAndSetValue fills it.
		/// </summary>
		public Operand(string szVarName)
		{
			m_szVarName = szVarName;
		}

		public string Name
		{
			get { return m_szVarName; }
			set { m_szVarName = value; }
		}

		public object Value
		{
			get { return m_VarValue; }
			set { m_VarValue = value; }
		}

		public override string ToString()
		{
			return m_szVarName;
		}

		public abstract void ExtractAndSetValue(string szValue, bool bFormula);
	}

	public class OperandHelper
	{
		/// <summary>
		/// Matches on the full type name, so Int32 and Int64 both become a LongOperand. Any other
		/// type, including other integer widths, throws RPN_Exception.
		/// </summary>
		static public Operand CreateOperand(string szVarName, Type varType, object varValue)
		{
			Operand newOperand = null;

			switch (varType.ToString())
			{
				case "System.Int32":
				case "System.Int64":
				{
					newOperand = new LongOperand(szVarName, varValue);
					break;
				}
				default:
					throw new RPN_Exception("Unhandled type : " + varType.ToString());
			}

			return newOperand;
		}

		static public Operand CreateOperand(string szVarName, Type varType)
		{
			return CreateOperand(szVarName, varType, null);
		}
	}

	public abstract class Operator : IOperator
	{
		protected string m_szOperator = "";

		/// <summary>
		/// Stores the char as a one-character string, which is then matched exactly in Eval.
		/// </summary>
		public Operator(char cOperator)
		{
			m_szOperator = new string(cOperator,1);
		}

		public Operator(string szOperator)
		{
			m_szOperator = szOperator;
		}

		public string Value
		{
			get { return m_szOperator; }
			set { m_szOperator = value; }
		}

		public override string ToString()
		{
			return m_szOperator;
		}

		public abstract IOperand Eval(IOperand lhs, IOperand rhs);
	}

	public class ArithmeticOperator : Operator
	{
		public ArithmeticOperator(char cOperator)
			: base(cOperator)
		{
		}

		public ArithmeticOperator(string szOperator)
			: base(szOperator)
		{
		}

		/// <summary>
		/// Only lhs is type-checked; rhs goes unchecked to the lhs implementation, which decides
		/// how to treat it. Any string other than the five cases throws RPN_Exception.
		/// </summary>
		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			if (!(lhs is IArithmeticOperations))
				throw new RPN_Exception("Argument invalid in ArithmeticOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "+": return ((IArithmeticOperations)lhs).Plus(rhs);
				case "-": return ((IArithmeticOperations)lhs).Minus(rhs);
				case "*": return ((IArithmeticOperations)lhs).Multiply(rhs);
				case "/": return ((IArithmeticOperations)lhs).Divide(rhs);
				case "%": return ((IArithmeticOperations)lhs).Modulo(rhs);
			}
			throw new RPN_Exception("Unsupported Arithmetic operation " + m_szOperator);
		}
	}

	public class ComparisonOperator : Operator
	{
		public ComparisonOperator(char cOperator)
			: base(cOperator)
		{
		}

		public ComparisonOperator(string szOperator)
			: base(szOperator)
		{
		}
		/// <summary>
		/// Four of the six operators are two characters long, so only "&lt;" and "&gt;" can come
		/// from the char constructor.
		/// </summary>
		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			if (!(lhs is IComparisonOperations))
				throw new RPN_Exception("Argument invalid in ComparisonOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "==": return ((IComparisonOperations)lhs).EqualTo(rhs);
				case "!=": return ((IComparisonOperations)lhs).NotEqualTo(rhs);
				case "<": return ((IComparisonOperations)lhs).LessThan(rhs);
				case "<=": return ((IComparisonOperations)lhs).LessThanOrEqualTo(rhs);
				case ">": return ((IComparisonOperations)lhs).GreaterThan(rhs);
				case ">=": return ((IComparisonOperations)lhs).GreaterThanOrEqualTo(rhs);
			}
			throw new RPN_Exception("Unsupported Comparison operation " + m_szOperator);
		}
	}

	public class LogicalOperator : Operator
	{
		public LogicalOperator(char cOperator)
			: base(cOperator)
		{
		}

		public LogicalOperator(string szOperator)
			: base(szOperator)
		{
		}
		/// <summary>
		/// Both operators are two characters long, so a LogicalOperator built from a single char
		/// always reaches the exception.
		/// </summary>
		public override IOperand Eval(IOperand lhs, IOperand rhs)
		{
			if (!(lhs is ILogicalOperations))
				throw new RPN_Exception("Argument invalid in LogicalOperator.Eval - Invalid Expression : lhs");

			switch (m_szOperator)
			{
				case "&&": return ((ILogicalOperations)lhs).AND(rhs);
				case "||": return ((ILogicalOperations)lhs).OR(rhs);
			}
			throw new RPN_Exception("Unsupported Logical operation " + m_szOperator);
		}
	}
}
