using System;
using System.Text;

namespace Braritor.HyperDAL {
	internal class DeleteStatementProvider : StatementProvider {
		private const string _TEMPLATE = "DELETE FROM {table} WHERE {filters}";

		internal DeleteStatementProvider() {
		}

		internal override string BuildStatement(Record table, ConnectionKind connectionKind) {
			StringBuilder clause = new StringBuilder();
			StringBuilder temp;

			string lowerTableName = table.TableName.ToLower();
			if(_statments[lowerTableName] != null) 
				return _statments[lowerTableName];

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

				clause.Append(table.Columns[i].ColumnDefinition.MarkName + " = " + param);
				clause.Append(" AND ");
			}

			clause.Remove(clause.Length - 5, 5);
			temp = new StringBuilder();
			temp.Append(_TEMPLATE);
			temp.Replace("{table}", table.TableName);
			temp.Replace("{filters}", clause.ToString());
			
			_statments[lowerTableName] = temp.ToString();
			return _statments[lowerTableName];
		}				
	}
}
