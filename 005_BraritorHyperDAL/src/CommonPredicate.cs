/*
 * Builds one column comparison for a query. GetCommandText writes the column's marked name, an
 * operator and a placeholder that depends on the connection kind. ApplyToCommand adds one
 * parameter carrying the single comparison value to an IDbCommand. Both look up the column by
 * _attributeName in the persistence object's class map and branch on the same three connection
 * cases, ORA, SQL and any other, so the text and the parameter are built from the same column.
 */
using System;
using System.Data;
using System.Text;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Represents the ordinary predicate that only has one criterion for a given table (field property for a given class).
	/// </summary>
	public class CommonPredicate : PredicateNode
	{
		private CompareOperator _compareOperator;     // operators of arithmetic comparison

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="CommonPredicate"/> class
		/// </summary>
		/// <param name="parentNode">The parent criteria node</param>
		/// <param name="persistenceObject">The persistence object</param>
		internal CommonPredicate(CriteriaNode parentNode, PersistenceObject persistenceObject)
			: base(parentNode, persistenceObject)
		{
			// Marks the node as a single-criterion predicate; Equal is the operator until Operator
			// is set.
			_kind = PredicateKind.CommonPredicate;
			_compareOperator = CompareOperator.Equal;
		}

		#endregion // Constructor

		#region Public properties

		/// <summary>
		/// Gets or sets the operator of arithmetic comparison.
		/// </summary>
		/// <value>The operator of arithmetic comparison.<br />
		/// The default value is <see cref="CompareOperator.Equal"/></value>
		public CompareOperator Operator
		{
			get
			{
				return _compareOperator;
			}
			set
			{
				_compareOperator = value;
			}
		}

		#endregion // Public properties

		#region PredicateNode overrides

		/// <summary>
		/// See <see cref="PredicateNode.GetCommandText(ConnectionKind)"/>
		/// </summary> 
		internal override string GetCommandText(ConnectionKind connectionKind)
		{
			StringBuilder sb = new StringBuilder();
			PersistenceObject persistenceObject = _persistenceObject;
			FieldValue fieldValue;

			// With no persistence object, or when the attribute is not in the class map, the
			// result is an empty string rather than an exception.
			if (persistenceObject != null)
			{
				fieldValue = persistenceObject.ClassMap.Columns[_attributeName];
				if (fieldValue != null)
				{
					ColumnMap schemaField = fieldValue.ColumnDefinition;
					sb.Append(schemaField.MarkName);

					// An operator value with no case here appends nothing, leaving the column name
					// with no comparison text.
					switch (_compareOperator)
					{
						case CompareOperator.LessOrEqual:
							sb.Append(StringDecoder.DecodeString("", 1565925380)); break;
						case CompareOperator.NotEqual:
							sb.Append(StringDecoder.DecodeString("", 2108779888)); break;
						case CompareOperator.NotGreater:
							sb.Append(StringDecoder.DecodeString("", 154104929)); break;
						case CompareOperator.NotLess:
							sb.Append(StringDecoder.DecodeString("", 2057719502)); break;
						case CompareOperator.Equal:
							sb.Append(StringDecoder.DecodeString("", 819018992)); break;
						case CompareOperator.Greater:
							sb.Append(StringDecoder.DecodeString("", 1590214926)); break;
						case CompareOperator.GreaterOrEqual:
							sb.Append(StringDecoder.DecodeString("", 1218515599)); break;
						case CompareOperator.Less:
							sb.Append(StringDecoder.DecodeString("", 517177676)); break;
						case CompareOperator.LessOrGreater:
							sb.Append(StringDecoder.DecodeString("", 1110655051)); break;
					}

					// ORA and SQL follow the operator with a prefix joined to the column's marked
					// name; any other connection kind gets one fixed text that does not use the
					// name.
					switch (connectionKind)
					{
						case ConnectionKind.ORA: sb.Append(string.Concat(StringDecoder.DecodeString("", 837908689), schemaField.MarkName)); break;
						case ConnectionKind.SQL: sb.Append(string.Concat(StringDecoder.DecodeString("", 1556551192), schemaField.MarkName)); break;
						default: sb.Append(StringDecoder.DecodeString("", 1651021394)); break;
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// See <see cref="PredicateNode.ApplyToCommand(IDbCommand, ConnectionKind)"/>
		/// </summary> 
		internal override bool ApplyToCommand(IDbCommand command, ConnectionKind connectionKind)
		{
			// Exactly one value is required; null, empty or multi-value arrays return false before
			// the command is touched.
			if (_values == null)
			{
				return false;
			}

			if (_values.Length != 1)
			{
				return false;
			}

			ColumnMap schemaField;
			FieldValue fieldValue;
			IDbDataParameter parameter;
			bool isSuccess = true;

			fieldValue = _persistenceObject.ClassMap.Columns[_attributeName];
			if (fieldValue == null)
			{
				return false;
			}

			schemaField = fieldValue.ColumnDefinition;

			// The parameter name follows the same three connection cases as the command text. SQL
			// uses the bare marked name, ORA adds a prefix, and other kinds use one fixed name.
			parameter = command.CreateParameter();
			switch (connectionKind)
			{
				case ConnectionKind.ORA:
					parameter.ParameterName = string.Concat(StringDecoder.DecodeString("", 1173807935) + schemaField.MarkName);
					break;
				case ConnectionKind.SQL:
					parameter.ParameterName = schemaField.MarkName;
					break;
				default:
					parameter.ParameterName = string.Concat(StringDecoder.DecodeString("", 400646550));
					break;
			}

			parameter.SourceColumn = schemaField.MarkName;
			parameter.DbType = schemaField.DbDataType;
			parameter.Size = schemaField.Size;
			// Convert.ToByte throws OverflowException if Precision or Scale is below 0 or above
			// 255.
			parameter.Precision = System.Convert.ToByte(schemaField.Precision);
			parameter.Scale = System.Convert.ToByte(schemaField.Scale);
			parameter.Value = _values[0];
			// A null value becomes DBNull.Value, because ADO.NET providers need DBNull to send a
			// database NULL.
			if (parameter.Value == null)
			{
				parameter.Value = DBNull.Value;
			}
			command.Parameters.Add(parameter);

			return isSuccess;
		}

		#endregion // PredicateNode overrides
	}
}
