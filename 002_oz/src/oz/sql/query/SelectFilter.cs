/*
 * Turns the text of a SELECT query over the bound data sets of an OZMergeDataStore into a
 * SelectStatement tree by recursive descent. Tokens come from a SelectTokenizer, and parseToken
 * sorts the current one into the shared scan fields that the parse methods read. The tokenizer's
 * Restore lets a method hand the token it just read back to its caller. parseSelect handles
 * clauses, parseDataSetFilter handles tables and sub-selects, and the parseExpr chain handles
 * precedence from OR down to unary terms, going back into parseSelect for sub-queries.
 */
using System;
using System.Collections.Specialized;
using oz.sql;
using oz.framework.errorcode;
using oz.framework.exception;
using oz.sql.query;
using oz.dm.meta;
using oz.framework.db;
using System.Data;
using Expression = SqlExpression;

namespace oz.sql.query
{
	/// <summary> Parses SELECT expressions.
	/// 
	/// </summary>
	internal class SelectFilter
	{
		internal const string SPECIAL = "?";
		
		private System.Collections.IDictionary names;
		
		private OZMergeDataStore store;

        private SelectTokenizer tokens;

        /// <summary>
        /// These hold the current-token state, written only by parseToken. scanToken is its kind,
        /// and scanValue is its text or a column's last name part. scanName is a column's table
        /// qualifier or null, and scanObject with scanType is a literal's value and data type.
        /// </summary>
        private string scanValue;
        private string scanName;
        private object scanObject;
        private DataType scanType;
        private ExpressionType scanToken;

        /// <summary>
        /// Maps keyword and operator text to token kinds; the hashtable is case-insensitive, so
        /// and, And and AND all give ExpressionType.And.
        /// </summary>
        private static System.Collections.IDictionary tokenMap;

		internal SelectFilter(OZMergeDataStore dataStore, System.String query)
		{
			store = dataStore;
			names = new System.Collections.Hashtable();
			tokens = new SelectTokenizer(query);
		}

		static SelectFilter()
		{
			tokenMap = CollectionsUtil.CreateCaseInsensitiveHashtable();
			tokenMap[","] = ExpressionType.Comma;
			tokenMap["="] = ExpressionType.Equal;
			tokenMap["<>"] = ExpressionType.NotEqual;
			tokenMap["!="] = ExpressionType.NotEqual;
			tokenMap["<"] = ExpressionType.Smaller;
			tokenMap[">"] = ExpressionType.Bigger;
			tokenMap["<="] = ExpressionType.SmallerEqual;
			tokenMap[">="] = ExpressionType.BiggerEqual;
			tokenMap["AND"] = ExpressionType.And;
			tokenMap["OR"] = ExpressionType.Or;
			tokenMap["NOT"] = ExpressionType.Not;
			tokenMap["IN"] = ExpressionType.In;
			tokenMap["BETWEEN"] = ExpressionType.Between;
			tokenMap["+"] = ExpressionType.Plus;
			// Minus is always stored as Negate. parseExprSum turns it into Subtract after an
			// operand, and parseExprUnary keeps it as negation.
			tokenMap["-"] = ExpressionType.Negate;
			tokenMap["/"] = ExpressionType.Divide;
			tokenMap["||"] = ExpressionType.StringConcat;
			tokenMap["("] = ExpressionType.Open;
			tokenMap[")"] = ExpressionType.Close;
			tokenMap["SELECT"] = ExpressionType.Select;
			tokenMap["LIKE"] = ExpressionType.Like;
			tokenMap["COUNT"] = ExpressionType.Count;
			tokenMap["SUM"] = ExpressionType.Sum;
			tokenMap["MIN"] = ExpressionType.Minimum;
			tokenMap["MAX"] = ExpressionType.Maximum;
			tokenMap["AVG"] = ExpressionType.Average;
			tokenMap["CAST"] = ExpressionType.Cast;
			tokenMap["CONCAT"] = ExpressionType.Concat;
		}
		
		// BEGIN Token/Parse methods

        internal SelectStatement parseSelect()
		{
			// Parses one SELECT after its SELECT keyword has been consumed. The token that ends
			// it, such as a closing parenthesis, is left unread for the caller.
			SelectStatement select = new SelectStatement(store);
			
			System.String token = tokens.GetString(); // TOP, DISTINCT or other
			System.String limitCount;
			
			// TOP n sets an offset of 0 and a count of n; TOP followed by a non-integer becomes a
			// DataException.
			if (0 == String.Compare("TOP", token, true))
			{
				limitCount = tokens.GetString();
				try
				{
					select.LimitStart = 0;
					select.LimitCount = System.Int32.Parse(limitCount);
				}
				catch (System.Exception)
				{
					throw new System.Data.DataException("Wrong data type; TOP expression requires numerical argument. " );
				}
				token = tokens.GetString(); // DISTINCT or other
			}
			QueryAssert.AreNotEqual("DISTINCT", token, "Not supported expression; ", token);
			tokens.Restore();
			System.Collections.IList columns = new System.Collections.ArrayList();
			do 
			{
				Expression column = parseValueExpression();
				token = tokens.GetString();
				// Each column expression leaves its following token unread, so an AS alias, a bare
				// alias, a comma or FROM is read here. The loop continues only on a comma.
				if (token.Equals("AS"))
				{
					column.SetAlias(tokens.Name, tokens.WasQuotedIdentifier);
					token = tokens.GetString();
				}
				else if (tokens.WasName)
				{
					column.SetAlias(token, tokens.WasQuotedIdentifier);
					token = tokens.GetString();
				}
				columns.Add(column);
			}
			while (token.Equals(","));
			
			QueryAssert.AreEqual("FROM", token, "Unexpected token; ", token);
			
			Expression condition = null;
			System.Collections.IList tables = new System.Collections.ArrayList();
			// Join conditions are ANDed into the same condition as WHERE. For example, FROM a LEFT
			// JOIN b ON a.x = b.x WHERE a.y > 1 gives And(Equal(a.x, b.x), Bigger(a.y, 1)). Only
			// LEFT joins mark their table as outer.
			tables.Add(parseDataSetFilter(false));
			while (true)
			{
				token = tokens.GetString();
				if (String.Compare(token, "LEFT", true) == 0)
				{
					token = tokens.GetString();
					if (String.Compare(token, "OUTER", true) == 0)
					{
						token = tokens.GetString(); // JOIN
					}
					QueryAssert.AreEqual(token, "JOIN", "Unexpected token; ", token);
					tables.Add(parseDataSetFilter(true));
					tokens.AssertToken("ON");
					// parseCondition limits a LEFT join's ON clause to one column-equals-column
					// test, optionally in parentheses, while INNER JOIN takes any value
					// expression.
					condition = addCondition(condition, parseCondition());
				}
				else if (String.Compare(token, "INNER", true) == 0)
				{
					tokens.AssertToken("JOIN");
					tables.Add(parseDataSetFilter(false));
					tokens.AssertToken("ON");
					condition = addCondition(condition, parseValueExpression());
				}
				else if (token.Equals(","))
				{
					tables.Add(parseDataSetFilter(false));
					continue;
				}
				break;
			}
			tokens.Restore(); // done reading token... to next state
			int size = tables.Count;
			DataSetFilter[] foo = new DataSetFilter[size];
			tables.CopyTo(foo, 0);
			select.DataSetFilters = foo;
			size = columns.Count;
			for (int i = 0; i < size; i++)
			{
				Expression c = (Expression)columns[i];
				// An asterisk is replaced in place by one column per data set column of each
				// matching table, or of every table when it is unqualified. With columns [*, c]
				// and tables a(x, y) and b(z), a.x, a.y and b.z are inserted at indexes 0 to 2.
				// That pushes * to index 3, where it is removed, so size goes from 2 to 5 to 4.
				if (c.Type == ExpressionType.Asterix)
				{
					int idx = i;
					bool found = false;
					System.String tname = c.TableName;
					for (int j = 0; j < foo.Length; j++)
					{
						DataSetFilter t = foo[j];
						c.Resolve(t);
						if (tname == null || tname.Equals(t.Name))
						{
							found = true;
							foreach (string columnName in t.ColumnNames)
							{
								Expression tc = new Expression(t.Name, columnName, false);
								columns.Insert(idx++, tc);
								++size;
							}
						}
					}
					// A qualified t.* fails here when no table's Name equals t.
					QueryAssert.IsTrue(found, "Table is not found; ", tname);
					--size;
					columns.RemoveAt(idx);
				}
				else if (c.Type == ExpressionType.Column && c.TableName == null)
				{
					// An unqualified column is offered to every table in turn, and
					// Expression.Resolve does the matching.
					for (int j = 0; j < foo.Length; j++)
					{
						c.Resolve(foo[j]);
					}
				}
			}
			// ResultLength counts the columns after asterisk expansion.
			select.ResultLength = size;
			token = tokens.GetString();
			// WHERE and UNION are matched case-sensitively here, unlike TOP, LEFT, OUTER and
			// INNER.
			if (String.Compare(token, "WHERE") == 0)
			{
				condition = addCondition(condition, parseValueExpression());
				token = tokens.GetString();
			}
			select.Condition = condition;
			QueryAssert.AreNotEqual(token, "GROUP", "Not supported expression; ", token);
			QueryAssert.AreNotEqual(token, "ORDER", "Not supported expression; ", token);

			// set columns on select
			size = columns.Count;
			select.Columns = new Expression[size];
			columns.CopyTo(select.Columns, 0);
			
			// Only UNION ALL is accepted. The right-hand SELECT is parsed recursively and chained
			// through Union, so n unions build a chain of n + 1 statements.
			if (String.Compare(token, "UNION") == 0)
			{
				QueryAssert.AreEqual("ALL", tokens.GetString(), "Not supported expression; ", token);
				select.UnionType = SelectType.UnionAll;
				tokens.AssertToken("SELECT");
				select.Union = parseSelect();
			}
			else
			{
				tokens.Restore();
			}
			
			return select;
		}

		private DataSetFilter parseDataSetFilter(bool outterJoin)
		{
			// A table is either a parenthesized sub-select or a name looked up among the store's
			// bound data sets, followed by an optional AS alias or bare alias.
			System.String token = tokens.GetString();
			DataSetFilter table = null;
			if (token.Equals("("))
			{
				tokens.AssertToken("SELECT");
				table = new DataSetFilter(parseSelect());
				tokens.AssertToken(")");
			}
			else
			{
				table = new DataSetFilter(store.GetBoundDataSet(token));
			}

			token = tokens.GetString();
			if (String.Compare(token, "AS") == 0)
			{
				table.Name = tokens.Name;
			}
			else if (tokens.WasName)
			{
				table.Name = token;
			}
			else
			{
				tokens.Restore();
			}
			table.OutterJoin = outterJoin;
			return table;
		}

		private Expression addCondition(Expression e1, Expression e2)
		{
			// This is a null-tolerant AND: with one side null, the other is returned unchanged, so
			// a single condition is not wrapped.
			if (e1 == null)
			{
				return e2;
			}
			if (e2 == null)
			{
				return e1;
			}
			return new Expression(ExpressionType.And, e1, e2);
		}

		private object getValue(DataType type)
		{
			// Parses a constant expression and resolves it with null, because no data set applies,
			// before GetValue converts it to the requested type.
			Expression e = parseValueExpression();
			e.Resolve(null); // no data set
			return e.GetValue(type);
		}

		private Expression parseCondition()
		{
			bool inBrackets = false;
			// first token
			parseToken();
			if (scanToken == ExpressionType.Open)
			{
				inBrackets = true;
				parseToken();
			}
			
			QueryAssert.IsTrue(scanToken == ExpressionType.Column, "Only one join condition on table columns allowed. ");
			Expression c1 = new Expression(scanName, scanValue);
			parseToken();
			QueryAssert.IsTrue(scanToken == ExpressionType.Equal, "Only one join condition on table columns allowed. ");
			parseToken();
			QueryAssert.IsTrue(scanToken == ExpressionType.Column, "Only one join condition on table columns allowed. ");
			Expression c2 = new Expression(scanName, scanValue);
			
			if (inBrackets)
			{
				parseToken();
				QueryAssert.IsTrue(scanToken == ExpressionType.Close, "Only one join condition on table columns allowed. ");
			}
			// Like parseValueExpression, leave the following token (WHERE ...) for the caller.
			tokens.GetString();
			tokens.Restore();
			return new Expression(ExpressionType.Equal, c1, c2);
		}

		private Expression parseValueExpression()
		{
			// first token
			parseToken();
			// Aggregate tokens such as COUNT or SUM are refused at the start of any value
			// expression.
			QueryAssert.IsFalse(Expression.IsAggregateExpression(scanToken), "Not supported expression; ");
			try
			{
				return parseExprOr();
			}
            finally
            {
                // Restore runs in finally, so the token that stopped the expression is left for
                // the caller even when parsing throws.
                tokens.Restore();
            }
		}

		/// <summary>
		/// Precedence climbs from OR and AND through NOT and comparisons, string concatenation,
		/// plus and minus, and multiply and divide, to unary terms. Each binary level loops, so
		/// operators group to the left: a OR b OR c gives Or(Or(a, b), c).
		/// </summary>
		private Expression parseExprOr()
		{
			Expression r = parseExprAnd();
			while (scanToken == ExpressionType.Or)
			{
				ExpressionType tokenT = scanToken;
				Expression r1 = r;
				parseToken();
				r = new Expression(tokenT, r1, parseExprAnd());
			}
			return r;
		}
		
		private Expression parseExprAnd()
		{
			Expression r = parseExprNot();
			while (scanToken == ExpressionType.And)
			{
				ExpressionType tokenT = scanToken;
				Expression r1 = r;
				parseToken();
				r = new Expression(tokenT, r1, parseExprNot());
			}
			return r;
		}
		
		private Expression parseExprNot()
		{
			ExpressionType tokenT;
			// A leading NOT recurses over the whole NOT-level expression, so NOT NOT a nests two
			// Not nodes.
			if (scanToken == ExpressionType.Not)
			{
				tokenT = scanToken;
				parseToken();
				return new Expression(tokenT, parseExprNot(), null);
			}
			
			Expression r = parseExprStringConcat();
			
			bool notSetFlag = false;
			// A NOT after the operand is valid only before LIKE, BETWEEN or IN; anywhere else, the
			// assertion in the final branch fails.
			if (scanToken == ExpressionType.Not)
			{
				notSetFlag = true;
				parseToken();
			}
			
			if (scanToken == ExpressionType.Like)
			{
				parseToken();
				Expression r2 = parseExprStringConcat();
				// No ESCAPE clause is parsed, so the escape character is always the null
				// character.
				char likeEscape = '\0';
				r = new Expression(ExpressionType.Like, r, r2);
				r.LikeEscape = likeEscape;
			}
			else if (scanToken == ExpressionType.Between)
			{
				parseToken();
				// x BETWEEN 1 AND 5 becomes And(BiggerEqual(x, 1), SmallerEqual(x, 5)), with both
				// sides sharing the same x node. The bounds are parsed at concatenation level, so
				// the AND between them is consumed as a separator and not as a logical AND.
				Expression tempR = new Expression(ExpressionType.BiggerEqual, r, parseExprStringConcat());
				assertExpression(ExpressionType.And);
				Expression tempR1 = new Expression(ExpressionType.SmallerEqual, r, parseExprStringConcat());
				r = new Expression(ExpressionType.And, tempR, tempR1);
			}
			else if (scanToken == ExpressionType.In)
			{
				tokenT = scanToken;
				parseToken();

				assertExpression(ExpressionType.Open);
				Expression inElements = null;

				if (scanToken == ExpressionType.Select)
				{
					inElements = new Expression(parseSelect());
					parseToken();
				}
				else
				{
					// parseToken has already read the first list element, so it is put back for
					// getValue. parseToken then reads each element's trailing comma or closing
					// parenthesis.
					tokens.Restore();
					System.Collections.IList list = new System.Collections.ArrayList();
					do
					{
						list.Add(getValue(DataType.VARCHAR));
						parseToken();
					}
					while (scanToken == ExpressionType.Comma);
					inElements = new Expression(list);
				}
				assertExpression(ExpressionType.Close);

				r = new Expression(tokenT, r, inElements);
			}
			else
			{
				QueryAssert.IsTrue(!notSetFlag, "Unexpected token; ");
				if (Expression.IsComparable(scanToken))
				{
					ExpressionType tokenT1 = scanToken;
					parseToken();
					return new Expression(tokenT1, r, parseExprStringConcat());
				}
				
				return r;
			}

			if (notSetFlag)
			{
				// A postfix NOT wraps the whole LIKE, BETWEEN or IN result, so a NOT IN (1, 2)
				// gives Not(In(a, list)).
				r = new Expression(ExpressionType.Not, r, null);
			}
			
			return r;
		}

		private void assertExpression(ExpressionType type)
		{
			QueryAssert.IsTrue(scanToken == type, "Unexpected token; ");
			parseToken();
		}

		private Expression parseExprStringConcat()
		{
			Expression r = parseExprSum();
			while (scanToken == ExpressionType.StringConcat)
			{
				ExpressionType tokenT = ExpressionType.Concat;
				Expression r1 = r;
				parseToken();
				r = new Expression(tokenT, r1, parseExprSum());
			}
			return r;
		}
		
		private Expression parseExprSum()
		{
			Expression r = parseExprFactor();
			while (true)
			{
				ExpressionType tokenT;
				// Plus and minus between operands become Add and Subtract, so a - b - c gives
				// Subtract(Subtract(a, b), c).
				if (scanToken == ExpressionType.Plus)
				{
					tokenT = ExpressionType.Add;
				}
				else if (scanToken == ExpressionType.Negate)
				{
					tokenT = ExpressionType.Subtract;
				}
				else
				{
					break;
				}
				Expression r1 = r;
				parseToken();
				r = new Expression(tokenT, r1, parseExprFactor());
			}
			return r;
		}
		
		private Expression parseExprFactor()
		{
			Expression r = parseExprUnary();
            
			while (scanToken == ExpressionType.Multiply || scanToken == ExpressionType.Divide)
			{
				ExpressionType tokenT = scanToken;
				Expression r1 = r;
				parseToken();
				r = new Expression(tokenT, r1, parseExprUnary());
			}
			return r;
		}
		
		private Expression parseExprUnary()
		{
			Expression r = null;
			if (scanToken == ExpressionType.Column)
			{
				r = new Expression(scanName, scanValue);
				parseToken();
                QueryAssert.IsFalse(scanToken == ExpressionType.Open, "Not supported expression; ", "Function");
            }
            else if (scanToken == ExpressionType.Negate)
            {
                // Unary minus wraps its operand in a Negate node, while the unary plus below adds
                // no node.
                ExpressionType tokenT = scanToken;
                parseToken();
                r = new Expression(tokenT, parseExprUnary(), null);
            }
            else if (scanToken == ExpressionType.Plus)
            {
                parseToken();
                r = parseExprUnary();
            }
            else if (scanToken == ExpressionType.Open)
            {
                parseToken();
                r = parseExprOr();
                QueryAssert.IsTrue(scanToken == ExpressionType.Close, "Unexpected token; ", scanValue);
                parseToken();
            }
			else if (scanToken == ExpressionType.Value)
			{
				r = new Expression(scanType, scanObject);
				parseToken();
			}
			else if (scanToken == ExpressionType.Select)
			{
				r = new Expression(parseSelect());
				parseToken();
			}
			else if (scanToken == ExpressionType.Multiply)
			{
				r = new Expression(scanName, (string)null);
				parseToken();
			}
			else
			{
				throw new System.Data.DataException("Unexpected token; " + scanValue);
			}
			return r;
		}
		// END Token/Parse methods

		private void parseToken()
		{
			// Values, simple names and qualified names are recognised by the tokenizer's flags
			// before the text is looked up in tokenMap.
			scanValue = tokens.GetString();
			if (tokens.WasValue)
			{
				scanToken = ExpressionType.Value;
				scanObject = tokens.GetValue();
				scanType = tokens.Type;
			}
			else if (tokens.WasName)
			{
				scanToken = ExpressionType.Column;
				// A simple name is an unqualified column: scanName is cleared, scanValue keeps the
				// name, and the table is found later by resolution.
				scanName = null;
			}
			else if (tokens.WasLongName)
			{
                // For a qualified name such as t.col, scanName holds t and scanValue holds col;
                // t.* is refused.
                scanName = tokens.FirstLongName;
                scanValue = tokens.LastLongName;
                if (scanValue.Equals("*"))
                {
                    // In order to support arithmetical operation we have to split the X.* values into X and * 
                    throw new System.NotSupportedException("Arighmetical operations are not supported. ");
                }
                scanToken = ExpressionType.Column;
            }
            else if (scanValue.Length == 0)
            {
                scanToken = ExpressionType.End;
            }
            else if (scanValue.Equals("*"))
            {
                throw new System.NotSupportedException("Arighmetical operations are not supported. ");
            }
            else if (scanValue.Equals("IS"))
            {
                // IS NOT is read as NotEqual and IS alone as Equal. When the next word is not NOT,
                // it is put back, so x IS y parses like x = y.
                scanValue = tokens.GetString();
                if (scanValue.Equals("NOT"))
                {
                    scanToken = ExpressionType.NotEqual;
                }
                else
                {
                    scanToken = ExpressionType.Equal;
                    tokens.Restore();
                }
            }
            else
            {
                object temp = tokenMap[scanValue];
                // Text missing from tokenMap becomes End, which no operator loop accepts, so an
                // unknown word after an operand ends the expression.
                scanToken = temp == null ? ExpressionType.End : (ExpressionType)temp;
            }
		}
	}
}
