/*
 * Tracks one column of a record as a current value and an original value, derives an entity state
 * from the two, and moves the value to and from ADO.NET command parameters, DataRows and
 * IDataReaders. In _value, null marks a deletion and DBNull marks an empty value. Large-object
 * columns live in files: for the "SmartGuid" type the value is a LargeTextMap naming a text file,
 * and otherwise the path is taken from the value when it is a string. When a parameter is written,
 * the file contents go into it, and when a reader is read, the column bytes are written into that
 * file. Conversion, file and row failures push messages through PersistenceBroker.PushMessage and
 * turn into DBNull, null or false instead of an exception.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace Braritor.HyperDAL
{
	internal class FieldValue : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Number of bytes fetched per GetBytes call in SaveByteArrayToFileString.
		/// </summary>
		private const int CHUNK_SIZE = 1024;

		/// <summary>
		/// Both values start as DBNull, which State reads as New. A non-empty default goes through
		/// the Value setter and is converted. For example, a default of "0" on an Int32 column
		/// makes _value a boxed 0 while _originalValue stays DBNull, so the state becomes NewDirty.
		/// </summary>
		internal FieldValue( Record classMap, ColumnMap columnMap )
		{
			_classMap = classMap;
			_columnMap = columnMap;
			_value = DBNull.Value;
			_originalValue = DBNull.Value;

			if( _columnMap.DefaultValue != "" )
				Value = _columnMap.DefaultValue;
		}

		internal ColumnMap ColumnDefinition
		{
			get { return _columnMap; }
		}

		internal string Caption
		{
			get { return _columnMap.MarkCaption; }
		}

		internal EntityState State
		{
			get
			{
				// A null value means the field is deleted. It reads as NewDirty if nothing was
				// ever loaded (the original is still DBNull) and as OldDelete otherwise.
				if( _value == null )
				{
					if( _originalValue == DBNull.Value )
						return EntityState.NewDirty;

					return EntityState.OldDelete;
				}
				else
				{
					// The != here compares object references, not contents. The field reads as
					// clean only while both fields hold the very same object, which is the case
					// right after the state is set to OldClean.
					if( _value != _originalValue )
					{
						if( _originalValue == DBNull.Value )
							return EntityState.NewDirty;

						return EntityState.OldDirty;
					}

					// Both values are DBNull and therefore the same object, so the field is empty
					// and unchanged.
					if( _value == DBNull.Value )
						return EntityState.New;

					return EntityState.OldClean;
				}
			}
			// Only New, OldClean and OldDelete are handled, and any other state is ignored. New
			// resets both values and reapplies the default. OldClean adopts the current value as
			// the original. OldDelete saves the current value as the original and then sets it to
			// null, so a field loaded with 5 afterwards reads OldDelete, while a never-loaded
			// field reads NewDirty.
			set
			{
				switch( value )
				{
					case EntityState.New:
						_value = DBNull.Value;
						_originalValue = DBNull.Value;

						if( _columnMap.DefaultValue != "" )
							Value = _columnMap.DefaultValue;

						break;

					case EntityState.OldClean:
						if( _value != null )
							_originalValue = _value;

						break;

					case EntityState.OldDelete:
						if( _value != null )
							_originalValue = _value;

						_value = null;
						break;
				}
			}
		}

		internal object OriginalValue
		{
			get { return _originalValue; }
			set { _originalValue = value; }
		}

		internal object Value
		{
			get { return _value; }
			set
			{
				// Assigning null stores null, which State treats as a deletion. For other values,
				// a DataType name that Type.GetType cannot resolve makes ChangeType throw, and the
				// catch then stores DBNull after pushing two messages.
				if( value != null )
					try
					{
						if( _columnMap.LargeObject )
						{
							if( _columnMap.DataType == "SmartGuid" )
								_value = Convert.ChangeType( value, typeof( LargeTextMap ) );
							else
								_value = Convert.ChangeType( value, Type.GetType( "System.Guid" ) );
						}
						else
							_value = Convert.ChangeType( value, Type.GetType( _columnMap.DataType ) );

						if( _value == null )
						{
							// Can't convert, let it be
							_value = DBNull.Value;
						}
					}
					catch( System.Exception Ex )
					{
						PersistenceBroker.PushMessage( Ex.Message );
						PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE016", CultureInfo.CurrentCulture ) );
						_value = DBNull.Value;
					}
				else
					_value = null;
			}
		}

		internal bool SetParameter( IDbDataParameter parameter, ConnectionKind connectionKind )
		{
			return SetParameter( parameter, connectionKind, true );
		}

		/// <summary>
		/// With markName true, read-only columns are refused and false is returned, so the caller
		/// can leave them out. With false, the parameter is built for any column. The parameter
		/// name gets an "@" prefix for SQL, no prefix for ORA, and becomes "unknown" otherwise.
		/// </summary>
		internal bool SetParameter( IDbDataParameter parameter, ConnectionKind connectionKind, bool markName )
		{
			if( markName )
			{
				if( _columnMap.ReadOnly )
					return false;
			}

			switch( connectionKind )
			{
				case ConnectionKind.SQL:
					parameter.ParameterName = "@" + _columnMap.MarkName;
					break;
				case ConnectionKind.ORA:
					parameter.ParameterName = _columnMap.MarkName;
					break;
				default:
					parameter.ParameterName = "unknown";
					break;
			}

			parameter.SourceColumn = _columnMap.MarkName;
			parameter.DbType = _columnMap.DbDataType;
			parameter.Size = _columnMap.Size;
			// Convert.ToByte throws OverflowException when Precision or Scale falls outside 0–255,
			// and nothing here catches it.
			parameter.Precision = Convert.ToByte( _columnMap.Precision );
			parameter.Scale = Convert.ToByte( _columnMap.Scale );

			if( _columnMap.LargeObject )
			{
				if( _columnMap.DataType == "SmartGuid" )
				{
					// The file is read when the parameter is built. A missing map gives DBNull,
					// and a failed read returns null, which the check below also turns into
					// DBNull.
					LargeTextMap ltm = Value as LargeTextMap;
					if( ltm != null )
						parameter.Value = (object)GetFileString( ltm.FileName, ltm.Encoding );
					else
						parameter.Value = (object)DBNull.Value;
				}
				else
				{
					string guid = Value as string;
					parameter.Value = (object)GetFileIntoByteArray( guid );
				}
			}
			else
				parameter.Value = Value;

			if( parameter.Value == null )
				parameter.Value = DBNull.Value;

			return true;
		}

		internal void ReadFromDataRow( DataRow row )
		{
			try
			{
				// On failure, such as a column missing from the row, messages are pushed and
				// _value is left unchanged. _originalValue is never touched, so a loaded non-null
				// value reads as NewDirty until the state is set to OldClean.
				if( row.IsNull( _columnMap.MarkName ) == true )
					_value = DBNull.Value;
				else
					_value = row[ _columnMap.MarkName ];
			}
			catch( System.Exception Ex )
			{
				PersistenceBroker.PushMessage( Ex.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE011", CultureInfo.CurrentCulture ) );
			}
		}

		internal void ReadFromDataReader( IDataReader reader )
		{
			// GetOrdinal throws for an unknown column, and unlike ReadFromDataRow, this method
			// does not catch it.
			int ordinal = reader.GetOrdinal( _columnMap.MarkName );

			if( _columnMap.LargeObject )
			{
				if( !reader.IsDBNull( ordinal ) )
				{
					if( _columnMap.DataType == "SmartGuid" )
					{
						// The existing LargeTextMap names the destination file and stays as the
						// value, so _value remains a file reference while the bytes go to disk.
						// With no map, a null file name is passed, the bytes are read but written
						// nowhere, true comes back, and _value is left as it was.
						LargeTextMap map = _value as LargeTextMap;

						if( map != null )
						{
							if( !SaveFileString( reader, ordinal, map.FileName, map.Encoding ) )
								_value = DBNull.Value;
						}
						else
						{
							if( !SaveFileString( reader, ordinal, null, Encoding.Default ) )
								_value = DBNull.Value;
						}
					}
					else
					{
						string guidName = _value as string;

						if( !SaveByteArrayToFileString( reader, ordinal, guidName ) )
							_value = DBNull.Value;
					}
				}
				else
					_value = DBNull.Value;
			}
			else
			{
				if( !reader.IsDBNull( ordinal ) )
					_value = reader.GetValue( ordinal );
				else
					_value = DBNull.Value;
			}
		}
		// *******************************************************************
		// Convert LOB column value from file into string
		// *******************************************************************
		private string GetFileString( string fileName, Encoding encoding )
		{
			// A null file name returns null without touching the disk. Otherwise the whole file is
			// decoded with the given encoding.
			string returnValue = null;
			FileStream fs = null;
			StreamReader sr = null;

			try
			{
				if( fileName != null )
				{
					fs = new FileStream( fileName, FileMode.Open, FileAccess.Read );
					sr = new StreamReader( fs, encoding );
					returnValue = sr.ReadToEnd();

					sr.Close();
					fs.Close();
				}

				return returnValue;
			}
			catch( System.Exception Ex )
			{
				PersistenceBroker.PushMessage( Ex.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE017", CultureInfo.CurrentCulture ) );

				return null;
			}
		}

		// *******************************************************************
		// Convert LOB column value from file into byte array
		// *******************************************************************
		private byte[] GetFileIntoByteArray( string fileName )
		{
			byte[] returnValue = null;
			FileStream fs = null;
			BinaryReader br = null;

			try
			{
				if( fileName != null )
				{
					fs = new FileStream( fileName, FileMode.Open, FileAccess.Read );
					br = new BinaryReader( fs );
					// The whole file is read in one call, using its length as the byte count.
					returnValue = br.ReadBytes( (int)fs.Length );

					br.Close();
					fs.Close();
				}

				return returnValue;
			}
			catch( System.Exception Ex )
			{
				PersistenceBroker.PushMessage( Ex.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE025", CultureInfo.CurrentCulture ) );

				return null;
			}
		}

		// *******************************************************************
		// Read LOB column value from reader into text file
		// *******************************************************************
		private bool SaveFileString( IDataReader reader, int ordinal, string fileName, Encoding encoding )
		{
			long fieldLength = 0;
			byte[] buffer = null;
			FileStream fs = null;
			StreamWriter sw = null;
			try
			{
				if( fileName != null )
				{
					fs = new FileStream( fileName, FileMode.Create, FileAccess.Write );
					sw = new StreamWriter( fs, encoding );
				}

				// Calling GetBytes with a null buffer returns the total field length. That length
				// sizes the buffer, and then the whole field is read in one call. The bytes are
				// decoded with the same encoding the StreamWriter writes with.
				fieldLength = reader.GetBytes( ordinal, 0, null, 0, 0 );
				buffer = new byte[ fieldLength ];
				reader.GetBytes( ordinal, 0, buffer, 0, (int)fieldLength );

				if( fileName != null )
				{
					sw.Write( encoding.GetString( buffer ) );
					sw.Flush();
					sw.Close();
					fs.Close();
				}

				return true;
			}
			catch( System.Exception Ex )
			{
				PersistenceBroker.PushMessage( Ex.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE018", CultureInfo.CurrentCulture ) );
				if( fs != null )
					fs.Close();

				return false;
			}
		}

		// *******************************************************************
		// Read LOB column value from reader into binary file
		// *******************************************************************
		private bool SaveByteArrayToFileString( IDataReader reader, int ordinal, string fileName )
		{
			FileStream fs = null;
			BinaryWriter bw = null;
			long fieldOffset = 0;
			long bufferSize = 0;
			byte[] buffer = new byte[ FieldValue.CHUNK_SIZE ];

			try
			{
				if( fileName != null )
				{
					fs = new FileStream( fileName, FileMode.Create, FileAccess.Write );
					bw = new BinaryWriter( fs );
				}

				fieldOffset = 0;
				// Each pass reads up to CHUNK_SIZE bytes at fieldOffset, and a short read marks
				// the last chunk. For 2500 bytes the reads return 1024, 1024 and 452, and the 452
				// is written before the streams close. For 2048 bytes the third read returns 0,
				// which ends the loop after writing nothing more.
				while( true )
				{
					bufferSize = reader.GetBytes( ordinal, fieldOffset, buffer, 0, FieldValue.CHUNK_SIZE );
					if( CHUNK_SIZE != bufferSize )
					{
						if( fileName != null )
						{
							bw.Write( buffer, 0, (int)bufferSize );
							bw.Flush();
							bw.Close();
							fs.Close();
						}
						break;
					}

					if( fileName != null )
					{
						bw.Write( buffer );
						bw.Flush();
					}
					fieldOffset += FieldValue.CHUNK_SIZE;
				}
				return true;
			}
			catch( System.Exception Ex )
			{
				PersistenceBroker.PushMessage( Ex.Message );
				PersistenceBroker.PushMessage( PersistenceBroker.Resources.GetString( "WBE026", CultureInfo.CurrentCulture ) );
				if( fs != null )
					fs.Close();

				return false;
			}
		}

		#region Dispose()
		// *******************************************************************
		// Dispose()
		// *******************************************************************
		private void Dispose( bool disposing )
		{
		}

		/// <summary>
		/// Same pattern as CriteriaNode: the finalizer and Dispose() both route to the empty
		/// Dispose(bool).
		/// </summary>
		~FieldValue()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion

		object _value;
		object _originalValue;
		Record _classMap;
		ColumnMap _columnMap;
	}
}
