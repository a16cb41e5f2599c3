/*
 * Builds and caches a SELECT by key for a record's table: every column goes into the select list,
 * and each key column also gets an equality test against a parameter marker. Statements are cached
 * in the inherited _statements by lower-cased table name. The cache key ignores the connection
 * kind, so the first kind used for a table fixes its markers.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Braritor.HyperDAL
{
	internal class SelectStatementBuilder : StatementProvider
	{
		private const string SQLStatements = "SELECT {columns} FROM {table} WHERE {filters}";

		internal SelectStatementBuilder() : base()
		{
		}

		internal override string BuildStatement(Record record, ConnectionKind kind)
		{
			StringBuilder allBuilder = new StringBuilder();
			StringBuilder columnsBuilder = new StringBuilder();
			StringBuilder whereBuilder = new StringBuilder();
			string tables = record.TableName.ToLower();

			if (_statements[tables] != null)
				return _statements[tables];

			for (int i = 0; i < record.Columns.Count; i++)
			{
				ColumnMap columnMap = record.Columns[i].ColumnDefinition;

				if (columnMap.Key)
				{
					string mark = "";

					// Oracle and SQL Server get a per-column marker made from a prefix plus
					// MarkName; other kinds use one fixed marker for every key column.
					switch (kind)
					{
						case ConnectionKind.ORA:
							mark = ShareNames.CommandOracleDataMarkLiteral + columnMap.MarkName;
							break;
						case ConnectionKind.SQL:
							mark = ShareNames.CommandSQLDataMarkLiteral + columnMap.MarkName;
							break;
						default:
							mark = string.Intern(StringDecoder.DecodeString("", 485506487));
							break;
					}

					whereBuilder.Append(columnMap.MarkName + " = " + mark);
					whereBuilder.Append(ShareNames.CommandMatchStatement);

					columnsBuilder.Append(columnMap.MarkName);
					columnsBuilder.Append(string.Intern(StringDecoder.DecodeString("", 2072744409)));
				}
				else
				{
					columnsBuilder.Append(columnMap.MarkName);
					columnsBuilder.Append(string.Intern(StringDecoder.DecodeString("", 127837491)));
				}
			}

			// Drops the last two-character list separator and the last five-character match
			// separator; the filter trim needs at least one key column, or Remove gets a negative
			// index and throws.
			columnsBuilder.Remove(columnsBuilder.Length - 2, 2);
			whereBuilder.Remove(whereBuilder.Length - 5, 5);

			allBuilder.Append(SQLStatements);
			// The table name keeps its original case in the statement, while the cache key is
			// lower-cased.
			allBuilder.Replace(ShareNames.CommandTableKeyword, record.TableName);
			allBuilder.Replace(ShareNames.CommandUpdateColumnsKeyword, columnsBuilder.ToString());
			allBuilder.Replace(ShareNames.CommandFilterKeyword, whereBuilder.ToString());

			_statements[tables] = allBuilder.ToString();

			return _statements[tables];
		}
	}
}
