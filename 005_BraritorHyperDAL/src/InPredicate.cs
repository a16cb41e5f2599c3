/*
 * Renders an IN or NOT IN filter on one mapped column and adds one command parameter for each
 * value. GetCommandText writes the placeholders and ApplyToCommand creates the matching parameters
 * in the same index order. Both must see the same values and connection kind, or the parameter
 * names and positions will not line up.
 */
using System;
using System.Data;
using System.Text;

namespace Braritor.HyperDAL {
	/// <summary>
	/// The Braritor.HyperDAL.InPredicate class identifies a column that
	/// you want to compare against values in an array during a select query.
	/// The rows in the collection are selected if they meet the criteria of the collection.</summary>
	public class InPredicate : PredicateNode {
		private bool _exclude;

		internal InPredicate(CriteriaNode parentNode, PersistenceObject persistenceObject) : base(parentNode, persistenceObject) {
			_kind = PredicateKind.InPredicate;
			_exclude = false;
		}

		/// <summary>
		/// This flag indicates that the result set is defined wich the values in the specific collection
		/// are excluded.
		/// </summary>
		public bool IsExclude {
			get { return _exclude; }
			set { _exclude = value; }
		}

		#region Protected member function

		/// <summary>
		/// A missing or empty value array gives no text. An attribute that is not in the class map
		/// also gives an empty string.
		/// </summary>
		internal override string GetCommandText(ConnectionKind connectionKind) {
			if(_values == null) return "";
			if(_values.Length == 0) return "";

			StringBuilder inBuilder = new StringBuilder();
			FieldValue field = _persistenceObject.ClassMap.Columns[_attributeName];
			
			if(field != null) {
				ColumnMap columnMap = field.ColumnDefinition;
				inBuilder.Append(columnMap.MarkName);
				if(_exclude) inBuilder.Append(" NOT");
				inBuilder.Append(" IN (");

				switch (connectionKind) {
					case ConnectionKind.ORA:
						// For three values on column Id, the SQL branch produces "Id IN ( @Id_0,
						// @Id_1,  @Id_2 )", and the indexed suffix keeps each placeholder unique.
						// The default branch writes positional "?" markers, so only their order
						// ties them to the parameters.
						for(int i = 0; i < _values.Length; ++i){
							inBuilder.Append(string.Concat(" :", columnMap.MarkName, "_", i));
							if(i < _values.Length - 1)
								inBuilder.Append(", ");
						}
						break;
					case ConnectionKind.SQL:
						for(int i = 0; i < _values.Length; ++i){
							inBuilder.Append(string.Concat(" @", columnMap.MarkName, "_", i));
							if(i < _values.Length - 1)
								inBuilder.Append(", ");
						}
						break;
					default:
						for(int i = 0; i < _values.Length; ++i){
							inBuilder.Append(" ?");	
							if(i < _values.Length - 1)
								inBuilder.Append(", ");
						}
						break;
				}

				inBuilder.Append(" )");
			}

			return inBuilder.ToString();
		}
		
		/// <summary>
		/// Returns false without touching the command when there are no values or the attribute is
		/// unmapped. Otherwise it adds one parameter per value in index order, typed and sized from
		/// the column map.
		/// </summary>
		internal override bool ApplyToCommand(IDbCommand command, ConnectionKind connectionKind) {
			bool status = true;
			if(_values == null) return false;
			if(_values.Length == 0) return false;

			FieldValue field = _persistenceObject.ClassMap.Columns[_attributeName];
			if(field == null) return false;
			ColumnMap columnMap = field.ColumnDefinition;

			IDbDataParameter parameter = null;
			
			for(int i = 0; i < _values.Length; ++i){
				parameter = command.CreateParameter();

				switch (connectionKind) {
					case ConnectionKind.ORA:
						parameter.ParameterName = string.Concat(columnMap.MarkName, "_", i);
						break;
					case ConnectionKind.SQL:
						parameter.ParameterName = string.Concat("@", columnMap.MarkName, "_", i);
						break;
					default:
						parameter.ParameterName = " ?";
						break;
				}

				parameter.SourceColumn = columnMap.MarkName;
				parameter.DbType = columnMap.DbDataType;
				parameter.Size = columnMap.Size;
				parameter.Precision = Convert.ToByte(columnMap.Precision);
				parameter.Scale = Convert.ToByte(columnMap.Scale);
				parameter.Value = _values[i];

				// A null element is bound as DBNull, so the provider receives a database null.
				if(parameter.Value == null) parameter.Value = System.DBNull.Value;
				command.Parameters.Add(parameter);
			}

			return status;
		}
		#endregion
	}
}
