using System;
using System.Data;
using System.Text;

namespace Braritor.HyperDAL
{
	/// <summary>
	/// Represents a search pattern node in a <see cref="CriteriaNode"/> object.
	/// </summary>
	public class StringPredicate : PredicateNode
	{
		private bool _isExclude;
		private char _escapeChar;

		internal StringPredicate( CriteriaNode parentNode, PersistenceObject persistenceObject )
			: base( parentNode, persistenceObject )
		{
			_kind = PredicateKind.StringPredicate;

			_isExclude = false;
			_escapeChar = (char)0;
		}

		/// <summary>
		/// Gets or sets a <see cref="bool"/> value that indicates whether to match any string data
		/// that does not match the evaluated match pattern (<c>true</c>) or not (<c>false</c>).
		/// </summary>
		/// <value>the match type of a StringPredicate. The default value is <c>false</c>.</value>
		public bool IsExclude
		{
			get { return _isExclude; }
			set { _isExclude = value; }
		}

		/// <summary>
		/// Gets or sets the escape char of a StringPredicate.
		/// For <see cref="DatabaseType.SqlServer"/>, there is no need the escape char be set.
		/// For <see cref="DatabaseType.Oracle"/>, you should call this function to set the keyword "ESCAPE".
		/// The default escape character is '\0', a null value.
		/// </summary>
		public char EscapeChar
		{
			get { return _escapeChar; }
			set { _escapeChar = value; }
		}

		internal override string GetCommandText( ConnectionKind type )
		{
			StringBuilder builder = new StringBuilder();
			Record record = _persistenceObject.ClassMap;

			FieldValue field = record.Columns[_attributeName];
			if( field != null )
			{
				builder.Append( field.ColumnDefinition.MarkName );
				if( _isExclude )
					builder.Append( StringDecoder.DecodeString( "", 1189456909 ) );
				builder.Append( StringDecoder.DecodeString( "", 253539386 ) );
				switch( type )
				{
					case ConnectionKind.SQL:
						builder.Append( StringDecoder.DecodeString( "", 350196502 ) + field.ColumnDefinition.MarkName );
						break;
					case ConnectionKind.ORA:
						builder.Append( StringDecoder.DecodeString( "", 1692610173 ) + field.ColumnDefinition.MarkName );
						break;
					default:
						builder.Append( StringDecoder.DecodeString( "", 1972819017 ) );
						break;
				}
			}
			if( _escapeChar != 0 )
			{
				builder.Append( StringDecoder.DecodeString( "", 1982147961 ) );
				builder.Append( _escapeChar );
				builder.Append( StringDecoder.DecodeString( "", 1240933845 ) );
			}
			return builder.ToString();
		}

		internal override bool ApplyToCommand( IDbCommand command, ConnectionKind type )
		{
			bool result = true;
			IDbDataParameter parameter = null;

			if( _values == null ) return false;
			if( _values.Length != 1 ) return false;

			FieldValueCollection columns = _persistenceObject.ClassMap.Columns;
			FieldValue field = columns[_attributeName];
			if( field == null ) return false;
			ColumnMap map = field.ColumnDefinition;
			parameter = command.CreateParameter();
			switch( type )
			{
				case ConnectionKind.ORA:
					parameter.ParameterName = map.MarkName;
					break;
				case ConnectionKind.SQL:
					parameter.ParameterName = StringDecoder.DecodeString( "", 2844419 ) + map.MarkName;
					break;
				default:
					parameter.ParameterName = StringDecoder.DecodeString( "", 390483665 );
					break;
			}
			parameter.SourceColumn = map.MarkName;
			parameter.DbType = map.DbDataType;
			parameter.Size = map.Size;
			parameter.Precision = Convert.ToByte( map.Precision );
			parameter.Scale = Convert.ToByte( map.Scale );
			parameter.Value = _values[0];
			if( parameter.Value == null )
				parameter.Value = System.DBNull.Value;
			command.Parameters.Add( parameter );
			return result;
		}
	}
}
