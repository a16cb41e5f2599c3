/*
 * Builds and caches a parameterized INSERT statement for each table. It lists every column except
 * auto-increment ones, each paired with a parameter marker in the same order.
 */
using System;
using System.Text;

namespace Braritor.HyperDAL {
	internal class InsertStatementProvider : StatementProvider {
		private const string _TEMPLATE = "INSERT INTO {table} ( {columns} ) VALUES ( {values} )";
	
		internal InsertStatementProvider() {
		}

		internal override string BuildStatement(Record table, ConnectionKind connectionKind) {

			StringBuilder clause = new StringBuilder();
			StringBuilder columnsBuilder = new StringBuilder();
			StringBuilder parameters = new StringBuilder();
			string lowerTableName = table.TableName.ToLower();

			if(_statements[lowerTableName] != null)
				return _statements[lowerTableName];

			for(int i=0; i < table.Columns.Count; ++i) {
				// Auto-increment columns are left out of both lists, so the database assigns their
				// values.
				if(table.Columns[i].ColumnDefinition.AutoIncrement) continue;

				parameters = new StringBuilder();
				//Parameter name

				switch (connectionKind)
				{
					case ConnectionKind.SQL:
						parameters.Append("@" + table.Columns[i].ColumnDefinition.MarkName);
						break;
					case ConnectionKind.ORA:
						parameters.Append(":" + table.Columns[i].ColumnDefinition.MarkName);
						break;
					default:
						parameters.Append("?");
						break;
				}

				columnsBuilder.Append(table.Columns[i].ColumnDefinition.MarkName);
				columnsBuilder.Append(", ");
				clause.Append(parameters);
				clause.Append(", ");
			}

			// Strips the trailing ", " from each list. For example, columns Id (auto-increment),
			// Name and Age on a SQL connection give "INSERT INTO T ( Name, Age ) VALUES ( @Name,
			// @Age )".
			columnsBuilder.Remove(columnsBuilder.Length - 2, 2);
			clause.Remove(clause.Length - 2, 2);

			StringBuilder SQLBuilder = new StringBuilder();

			SQLBuilder.Append(_TEMPLATE);
			SQLBuilder.Replace("{table}", table.TableName);
			SQLBuilder.Replace("{columns}", columnsBuilder.ToString());
			SQLBuilder.Replace("{values}", clause.ToString());

			_statements[lowerTableName] = SQLBuilder.ToString();
			return _statements[lowerTableName];
		}
	}
} 
