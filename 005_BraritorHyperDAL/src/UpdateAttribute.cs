/*
 * UpdateAttribute holds one column name and one value for an update of its PersistenceObject.
 * BuildAssignment and AddParameter both look the name up in the object's ClassMap columns and do
 * nothing useful when it is not found. BuildAssignment writes the "column = placeholder" text, and
 * AddParameter adds the matching command parameter carrying the value, so both should be called
 * with the same ConnectionKind.
 */
using System;
using System.Data;
using System.Text;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Represents a target table column which belongs to a <see cref="PersistenceObject"/> to update.
	/// </summary>
	public class UpdateAttribute : MarshalByRefObject, IDisposable
	{
		private PersistenceObject _persistenceObject;
		private string _attributeName;
		private object _value;

		internal UpdateAttribute( PersistenceObject persistenceObject )
		{
			_persistenceObject = persistenceObject;
			_attributeName = "";
			_value = null;
		}

		/// <summary>
		/// Gets a <see cref="PersistenceObject"/>.
		/// </summary>
		public PersistenceObject PersistenceObject
		{
			get { return _persistenceObject; }
		}

		/// <summary>
		/// Gets or sets the attribute name of the target object.
		/// </summary>
		public string AttributeName
		{
			get { return _attributeName; }
			set { _attributeName = value; }
		}

		/// <summary>
		/// Gets or sets the value of the column.
		/// </summary>
		public object Value
		{
			get	{ return _value; }
			set	{ _value = value; }
		}

		internal string BuildAssignment( ConnectionKind type )
		{
			StringBuilder builder = new StringBuilder();
			FieldValueCollection columns = _persistenceObject.ClassMap.Columns;

			FieldValue field = columns[_attributeName];
			if( field == null ) return builder.ToString();
			builder.Append( field.ColumnDefinition.MarkName );
			builder.Append( @" = " );
			switch( type )
			{
				case ConnectionKind.SQL:
					builder.Append( @"@" + field.ColumnDefinition.MarkName );
					break;
				case ConnectionKind.ORA:
					builder.Append( StringDecoder.DecodeString( "", 346971165 ) + field.ColumnDefinition.MarkName );
					break;
				default:
					builder.Append( @"?" );
					break;
			}
			return builder.ToString();
		}

		/// <summary>
		/// Returns false and adds nothing when the column is not found; for the SQL kind the
		/// parameter name "@" plus MarkName matches the placeholder written by BuildAssignment.
		/// </summary>
		internal bool AddParameter(IDbCommand command, ConnectionKind type )
		{
			bool result = true;
			IDbDataParameter parameter = null;
			FieldValueCollection columns = _persistenceObject.ClassMap.Columns;

			FieldValue field = columns[_attributeName];
			if( field == null ) return false;
			ColumnMap map = field.ColumnDefinition;
			parameter = command.CreateParameter();
			switch( type )
			{
				case ConnectionKind.SQL:
					parameter.ParameterName = @"@" + map.MarkName;
					break;
				case ConnectionKind.ORA:
					parameter.ParameterName = map.MarkName;
					break;
				// Other kinds use the positional "?" placeholder in the assignment text, so
				// parameters must be added in the same order as their assignments.
				default:
					parameter.ParameterName = StringDecoder.DecodeString( "", 1731288937 );
					break;
			}
			parameter.SourceColumn = map.MarkName;
			parameter.DbType = map.DbDataType;
			parameter.Size = map.Size;
			// Convert.ToByte throws an OverflowException when Precision or Scale is outside 0 to
			// 255.
			parameter.Precision = Convert.ToByte( map.Precision );
			parameter.Scale = Convert.ToByte( map.Scale );
			parameter.Value = _value;
			// A null value is sent as DBNull.Value so the provider writes SQL NULL.
			if( parameter.Value == null )
				parameter.Value = System.DBNull.Value;
			command.Parameters.Add( parameter );
			return result;
		}

		private void Dispose( bool disposing )
		{
		}

		~UpdateAttribute()
		{
			this.Dispose( false );
		}

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}
	}
}
