using System;
using System.Text;

namespace Braritor.HyperDAL {
	internal class InsertStatementProvider : StatementProvider {
		private const string _TEMPLATE = "INSERT INTO {table} ( {columns} ) VALUES ( {values} )";
	
		internal InsertStatementProvider() {
		}

		internal override string BuildStatement(Record table, ConnectionKind connectionKind) {

			StringBuilder clause = new StringBuilder();
			StringBuilder temp = new StringBuilder();
			StringBuilder parameters = new StringBuilder();
			string lowerTableName = table.TableName.ToLower();

			if(_statments[lowerTableName] != null)
				return _statments[lowerTableName];

			for(int i=0; i < table.Columns.Count; ++i) {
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

				temp.Append(table.Columns[i].ColumnDefinition.MarkName);
				temp.Append(", ");
				clause.Append(parameters);
				clause.Append(", ");
			}

			temp.Remove(temp.Length - 2, 2);
			clause.Remove(clause.Length - 2, 2);

			StringBuilder SQLBuilder = new StringBuilder();

			SQLBuilder.Append(_TEMPLATE);
			SQLBuilder.Replace("{table}", table.TableName);
			SQLBuilder.Replace("{columns}", temp.ToString());
			SQLBuilder.Replace("{values}", clause.ToString());

			_statments[lowerTableName] = SQLBuilder.ToString();
			return _statments[lowerTableName];
		}
	}
} 
