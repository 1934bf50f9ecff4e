using System;
using System.Collections;

namespace ExpressionParser
{
	/// <summary>
	/// Turns an infix expression into postfix (reverse Polish) order and evaluates it. The postfix
	/// list holds Operand and Operator objects, so one parse can be evaluated many times with new
	/// values for its variables.
	/// </summary>
	public class RPNParser
	{
		/// <summary>
		/// Operators of equal precedence go left to right; brackets come first. Each operand is
		/// made with OperandHelper for varType, so an unhandled type throws RPN_Exception.
		/// </summary>
		public ArrayList GetPostFixNotation(string szExpr, Type varType, bool bFormula)
		{
			ArrayList arrPostFix = new ArrayList();
			Stack stkOp = new Stack();

			foreach (Token token in new Tokenizer(szExpr))
			{
				string szToken = token.Value.Trim();
				if (szToken.Length == 0)
					continue;

				if (szToken == "(")
				{
					stkOp.Push(szToken);
				}
				else if (szToken == ")")
				{
					while (stkOp.Count > 0 && !"(".Equals(stkOp.Peek()))
						arrPostFix.Add(stkOp.Pop());
					if (stkOp.Count == 0)
						throw new RPN_Exception("Unbalanced brackets");
					stkOp.Pop();
				}
				else if (OperatorHelper.IsOperator(szToken))
				{
					int nPrecedence = OperatorHelper.Precedence(szToken);
					while (stkOp.Count > 0 && stkOp.Peek() is Operator
						&& OperatorHelper.Precedence(stkOp.Peek().ToString()) >= nPrecedence)
						arrPostFix.Add(stkOp.Pop());
					stkOp.Push(OperatorHelper.CreateOperator(szToken));
				}
				else
				{
					Operand operand = OperandHelper.CreateOperand(szToken, varType);
					operand.ExtractAndSetValue(szToken, bFormula);
					arrPostFix.Add(operand);
				}
			}

			while (stkOp.Count > 0)
			{
				object item = stkOp.Pop();
				if (!(item is Operator))
					throw new RPN_Exception("Unbalanced brackets");
				arrPostFix.Add(item);
			}
			return arrPostFix;
		}

		/// <summary>
		/// The items' text separated by spaces; an operand shows its name.
		/// </summary>
		public string Convert2String(ArrayList arrExpr)
		{
			string[] szarrItems = new string[arrExpr.Count];
			for (int i = 0; i < arrExpr.Count; i++)
				szarrItems[i] = arrExpr[i].ToString();
			return string.Join(" ", szarrItems);
		}

		/// <summary>
		/// Binds each named variable from htValues, then evaluates on a stack. Returns the Value of
		/// the last operand left: a boxed long for arithmetic, a bool for a comparison.
		/// </summary>
		public object EvaluateRPN(ArrayList arrExpr, Type varType, Hashtable htValues)
		{
			Stack stkOperand = new Stack();

			foreach (object item in arrExpr)
			{
				if (item is Operand)
				{
					Operand operand = (Operand)item;
					if (htValues != null && htValues.ContainsKey(operand.Name))
						operand = OperandHelper.CreateOperand(operand.Name, varType, htValues[operand.Name]);
					if (operand.Value == null)
						throw new RPN_Exception("Unbound variable : " + operand.Name);
					stkOperand.Push(operand);
				}
				else
				{
					if (stkOperand.Count < 2)
						throw new RPN_Exception("Missing operand for " + item.ToString());
					IOperand rhs = (IOperand)stkOperand.Pop();
					IOperand lhs = (IOperand)stkOperand.Pop();
					stkOperand.Push(((IOperator)item).Eval(lhs, rhs));
				}
			}

			if (stkOperand.Count == 0)
				throw new RPN_Exception("Empty expression");
			return ((Operand)stkOperand.Pop()).Value;
		}
	}
}
