/*
 * Splits an expression string into tokens with a regular expression built for the chosen
 * expression types. The Tokenizer constructor builds the regex and splits the whole string once.
 * Enumerating the Tokenizer then walks that fixed array, wrapping each piece in a new Token as it
 * goes.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace ExpressionParser
{
    /// <summary>
    /// Summary description for Token.
    /// </summary>
    public class Token
    {
        string m_szValue;

        public Token( string szValue )
        {
            m_szValue = szValue;
        }

        public string Value
        {
            get
            {
                return m_szValue;
            }
        }
    }

    public class Tokenizer : IEnumerable
    {
        /// <summary>
        /// With no type given, the arithmetic, comparison and logical flags are all combined, so
        /// the operator pattern covers all three kinds.
        /// </summary>
        public Tokenizer(string szExpression) : this(szExpression, ExpressionType.ET_ARITHMETIC | 
            ExpressionType.ET_COMPARISON | ExpressionType.ET_LOGICAL)
        {			
        }

        public Tokenizer(string szExpression, ExpressionType exType)
        {
            m_szExpression = szExpression;
            m_exType = exType;

            // The regex must exist before the split below, because SplitExpression uses m_RegEx;
            // reversing these two lines would throw a NullReferenceException.
            m_RegEx = new Regex(OperatorHelper.GetOperatorsRegEx(m_exType));
            m_strarrTokens = SplitExpression(szExpression);
        }

        public IEnumerator GetEnumerator()
        {
            return new TokenEnumerator(m_strarrTokens);
        }

        /// <summary>
        /// Regex.Split can return empty strings where two matches touch or where a match sits at
        /// either end of the input, so callers may get empty tokens.
        /// </summary>
        public string[] SplitExpression(string szExpression)
        {
            return m_RegEx.Split(szExpression);
        }

        ExpressionType	m_exType;
        string			m_szExpression;
        string[]		m_strarrTokens;
        Regex			m_RegEx;
    }

    public class TokenEnumerator : IEnumerator
    {
        public TokenEnumerator(string[] strarrTokens)
        {
            m_strarrTokens = strarrTokens;
            Reset();
        }
        #region IEnumerator Members

        public object Current
        {
            get 
            {
                return m_Token;
            }
        }

        /// <summary>
        /// Each successful call builds a fresh Token for the next piece. Current is null until the
        /// first call, and it keeps the last token after the end is reached.
        /// </summary>
        public bool MoveNext()
        {
            if( m_nIdx >= m_strarrTokens.Length )
                return false;

            m_Token = new Token(m_strarrTokens[m_nIdx]);
            m_nIdx++;
            return true;

        }

        public void Reset()
        {
            m_nIdx = 0;
        }

        #endregion
        Token m_Token;
        int m_nIdx;
        string[] m_strarrTokens;
    }

}
