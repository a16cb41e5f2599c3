/*
 * Turns one mapped attribute into a SQL range test of the form "column [NOT] BETWEEN low AND high"
 * and binds the two bounds to a command. GetCommandText and ApplyToCommand must agree on parameter
 * names. Both look the attribute up in the class map's columns by `_attributeName`. Both build
 * names from the column's MarkName, with ':' for ORA, '@' for SQL and a bare '?' otherwise. The
 * upper bound's name also carries Const.HDAL_BETWEEN_ALIAS so that the two names differ.
 */
using System;
using System.Data;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Summary description for BetweenPredicate.
	/// </summary>
	public class BetweenPredicate : PredicateNode
	{
		private bool _exclude;

		/// <summary>
		/// The predicate starts as a plain BETWEEN; set IsExclude to true to produce NOT BETWEEN.
		/// </summary>
		internal BetweenPredicate(CriteriaNode parentNode, PersistenceObject persistenceObject) : base ( parentNode, persistenceObject )
		{
			_kind = PredicateKind.BetweenPredicate;
			_exclude = false;
		}

		public bool IsExclude
		{
			set{_exclude = value;}
			get{return _exclude;}
		}
		internal override string GetCommandText(ConnectionKind connectionKind)
		{
			System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
			
			Record record = _persistenceObject.ClassMap;
			FieldValue field = record.Columns[this._attributeName];

			// An unknown attribute yields an empty string here, while ApplyToCommand returns false
			// for the same case.
			if(field != null)
			{
				// For a SQL connection and a column marked AMOUNT, the result is "AMOUNT NOT
				// BETWEEN @AMOUNT AND @AMOUNT" followed by the alias constant; without NOT it is
				// "AMOUNT BETWEEN ...".
				sbSql.Append(field.ColumnDefinition.MarkName);

				if(this._exclude)
					sbSql.Append(" NOT ");

				switch(connectionKind)
				{
					case ConnectionKind.ORA:
						sbSql.Append(" BETWEEN :" + field.ColumnDefinition.MarkName + " AND :" + field.ColumnDefinition.MarkName + Const.HDAL_BETWEEN_ALIAS);
						break;
					case ConnectionKind.SQL:
						sbSql.Append(" BETWEEN @" + field.ColumnDefinition.MarkName + " AND @" + field.ColumnDefinition.MarkName + Const.HDAL_BETWEEN_ALIAS);
						break;
					// Positional placeholders are matched by order, so ApplyToCommand must add the
					// lower bound before the upper bound.
					default:
						sbSql.Append(" BETWEEN ? AND ?");
						break;
				}
			}

			return sbSql.ToString();
		}
		internal override bool ApplyToCommand(System.Data.IDbCommand command, ConnectionKind connectionKind)
		{
			bool ret = true;

			IDbDataParameter sqlParam = null;

			// The method needs exactly two values, low then high; otherwise it returns false and
			// adds no parameters.
			if(this._values == null)
				return false;
			
			if (_values.Length != 2)
				return false;

			PersistenceObject co = _persistenceObject;

			FieldValue field = co.ClassMap.Columns[this._attributeName];

			if(field == null)
				return false;

			ColumnMap columnMap = field.ColumnDefinition;

			sqlParam = command.CreateParameter();
			switch(connectionKind)
			{
				case ConnectionKind.ORA:
					sqlParam.ParameterName = ":"+ columnMap.MarkName;
					break;
				case ConnectionKind.SQL:
					sqlParam.ParameterName = "@"+ columnMap.MarkName;
					break;
				default:
					sqlParam.ParameterName = "?";
					break;
			}
			sqlParam.SourceColumn = columnMap.MarkName;
			sqlParam.DbType = columnMap.DbDataType;
			sqlParam.Size = columnMap.Size;
			sqlParam.Precision = System.Convert.ToByte(columnMap.Precision);
			sqlParam.Scale = System.Convert.ToByte(columnMap.Scale);
			// The first value is the lower bound, and a null value is sent as DBNull.
			sqlParam.Value = ((object[])this._values)[0];

			if(sqlParam.Value == null)
				sqlParam.Value = System.DBNull.Value;

			command.Parameters.Add(sqlParam);

			// This name must equal the second name written by GetCommandText, including the alias
			// suffix.
			sqlParam = command.CreateParameter();
			switch(connectionKind)
			{
				case ConnectionKind.ORA:
					sqlParam.ParameterName = ":"+columnMap.MarkName+Const.HDAL_BETWEEN_ALIAS;
					break;
				case ConnectionKind.SQL:
					sqlParam.ParameterName = "@"+columnMap.MarkName+Const.HDAL_BETWEEN_ALIAS;
					break;
				default:
					sqlParam.ParameterName = "?";
					break;
			}
			sqlParam.SourceColumn = columnMap.MarkName;
			sqlParam.DbType = columnMap.DbDataType;
			sqlParam.Size = columnMap.Size;
			sqlParam.Precision = System.Convert.ToByte(columnMap.Precision);
			sqlParam.Scale = System.Convert.ToByte(columnMap.Scale);
			sqlParam.Value = ((object[])this._values)[1];

			if(sqlParam.Value == null)
				sqlParam.Value = System.DBNull.Value;

			command.Parameters.Add(sqlParam);

			return ret;
		}
	}
}
