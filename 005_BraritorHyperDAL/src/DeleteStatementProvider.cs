/*
 * Builds and caches a parameterized DELETE statement for each table that filters on every key
 * column, with the parameter marker chosen by connection kind. The cache lives in the base class,
 * so a table's text is built once and then reused.
 */
using System;
using System.Text;

namespace Braritor.HyperDAL {
	internal class DeleteStatementProvider : StatementProvider {
		private const string _TEMPLATE = "DELETE FROM {table} WHERE {filters}";

		internal DeleteStatementProvider() {
		}

		internal override string BuildStatement(Record table, ConnectionKind connectionKind) {
			StringBuilder clause = new StringBuilder();
			StringBuilder statementBuilder;

			// The lowercased table name is the cache key, and a missing entry reads back as null.
			string lowerTableName = table.TableName.ToLower();
			if(_statements[lowerTableName] != null) 
				return _statements[lowerTableName];

			string param;
			for(int i=0; i < table.Columns.Count; ++i) {
				if(! table.Columns[i].ColumnDefinition.Key) continue;

				param = "";
				switch (connectionKind) {
					case ConnectionKind.SQL:
						param = "@" + table.Columns[i].ColumnDefinition.MarkName;
						break;
					case ConnectionKind.ORA:
						param = ":" + table.Columns[i].ColumnDefinition.MarkName;
						break;
					default:
						param = "?";
						break;
				}

				// Each key column adds a piece such as "Id = @Id AND ". The trailing " AND " (5
				// characters) is stripped below, so two keys give "DELETE FROM T WHERE Id = @Id
				// AND Ver = @Ver".
				clause.Append(table.Columns[i].ColumnDefinition.MarkName + " = " + param);
				clause.Append(" AND ");
			}

			clause.Remove(clause.Length - 5, 5);
			statementBuilder = new StringBuilder();
			statementBuilder.Append(_TEMPLATE);
			statementBuilder.Replace("{table}", table.TableName);
			statementBuilder.Replace("{filters}", clause.ToString());
			
			_statements[lowerTableName] = statementBuilder.ToString();
			return _statements[lowerTableName];
		}				
	}
}
