/*
 * Holds the metadata of one mapped database column (name, owning table, ordinal, caption, .NET
 * type name, size, precision, scale and flags) behind public properties, most of which are
 * read-only and written through internal setters. A column is filled from a schema-style DataRow
 * by AddRow, from the XML that SaveIntoXml writes by LoadFromXml, or from another instance by
 * Clone and LoadFromClone. DbDataType turns the stored type name into a DbType through a name
 * table built once into the shared CacheStore.ObjectCache. Loading errors are not thrown; their
 * text is pushed to PersistenceBroker as messages and a fallback value is kept.
 */
namespace Braritor.HyperDAL
{
	using System;
	using System.Text;
	using System.Data;
	using System.Xml;
	using System.Collections;
	
	/// <summary>
	/// Mapped database column
	/// </summary>
	public class ColumnMap : MarshalByRefObject, ICloneable, IDisposable
	{
		/// <summary>
		/// A Size at or above this value marks the column as a large object in AddRow, so 8000
		/// gives true and 7999 gives false.
		/// </summary>
		const int MAX_LENGTH	= 8000;
		/// <summary>
		/// Also used as the XML element name, both when SaveIntoXml creates the element and when
		/// LoadFromXml checks it.
		/// </summary>
		const string COL_NAME	= "ColumnName";
		/// <summary>
		/// Field names read from the DataRow in AddRow; ColumnName supplies the caption, not the
		/// name.
		/// </summary>
		const string _C_Name	= "ColumnName";
		const string _C_Type	= "DataType";
		const string _C_Size	= "ColumnSize";
		const string _C_Prec	= "NumericPrecision";
		const string _C_Scale	= "NumericScale";
		const string _C_Allow	= "AllowDBNull";
		const string _C_Auto	= "IsAutoIncrement";
		const string _C_Uniq	= "IsUnique";
		const string _C_Key		= "IsKey";
		const string _C_Read	= "IsReadOnly";
	
		/*
		 * matching xml element ColumnMap's attribute name
		 */
		const string _A_Name	= "name";
		const string _A_Cap		= "caption";
		const string _A_Type	= "dataType";
		const string _A_Size	= "size";
		const string _A_Prec	= "precision";
		const string _A_Scale	= "scale";
		const string _A_Allow	= "allowDBNull";
		const string _A_Auto	= "autoIncrement";
		const string _A_Uniq	= "unique";
		const string _A_Key		= "key";
		const string _A_LObj	= "largeObject";
		const string _A_Read	= "readOnly";
		const string _A_Default	= "defaultValue";
		
		/// <summary>
		/// Set only by the constructor and, when empty, by AddRow, which copies the caption into
		/// it.
		/// </summary>
		private string _Name;
		private TableMap _Table;
		/// <summary>
		/// Holds the ordinal; -1 until InternalOrdinal is assigned, and never copied by Clone or
		/// LoadFromClone.
		/// </summary>
		private int _Incr;
		private string _Cap;
		/// <summary>
		/// Stores a full .NET type name such as "System.Int32", which DbDataType uses as its lookup
		/// key.
		/// </summary>
		private string _Type;
		private int _Size;
		private short _Prec;
		private short _Scale;
		private bool _Allow;
		private bool _Uniq;
		private bool _Key;
		private bool _Auto;
		private bool _Read;
		private bool _LObj;
		private string _DefValue;
		
		public string Name
		{
			get
			{
				return this._Name;
			}
		}


		public string MarkName
		{
			get
			{
				return DatabaseMapMgr.GetMarkName( this._Name );
			}
		}


		public string TokenName
		{
			get
			{
				return DatabaseMapMgr.GetTokenName( this._Name );
			}
		}


		public TableMap TableMap
		{
			get
			{
				return this._Table;
			}
		}


		internal int InternalOrdinal
		{
			set
			{
				this._Incr	= value;
			}
		}


		/// <summary>
		/// The index number of the column within a row.  A zero-based index.
		/// </summary>
		public int Ordinal
		{
			get
			{
				return this._Incr;
			}
		}


		public string Caption
		{
			get
			{
				return this._Cap;
			}
			set
			{
				this._Cap	= value;
			}
		}


		public string MarkCaption
		{
			get
			{
				return DatabaseMapMgr.GetMarkName( this._Cap );
			}
		}


		internal string InternalDataType
		{
			set
			{
				this._Type	= value;
			}
		}


		public string DataType
		{
			get
			{
				return this._Type;
			}
		}
	

		public DbType DbDataType
		{
			get
			{
				// The name table is built lazily into shared cache storage the first time any
				// column reads this property while the cache is null, and later calls reuse it.
				if( CacheStore.ObjectCache == null )
				{
					// Each type name maps to a small integer code that the switch below turns into
					// a DbType.
					Hashtable typeCodes = new Hashtable(38, .5f);
					typeCodes.Add(String.Intern("System.Int64"),		0);
					typeCodes.Add(String.Intern("System.Boolean"),	1);
					typeCodes.Add(String.Intern("System.Int16"),		2);
					typeCodes.Add(String.Intern("System.Int32"),		3);
					typeCodes.Add(String.Intern("System.Single"),	4);
					typeCodes.Add(String.Intern("System.Double"),	5);
					typeCodes.Add(String.Intern("System.Decimal"),	6);
					typeCodes.Add(String.Intern("System.DateTime"),	7);
					typeCodes.Add(String.Intern("System.Guid"),		8);
					typeCodes.Add(String.Intern("System.Byte[]"),	9);
					typeCodes.Add(String.Intern("System.Byte"),		10);
					typeCodes.Add(String.Intern("System.String"),	11);
					typeCodes.Add(String.Intern("System.Char"),		12);
					typeCodes.Add(String.Intern("System.SByte"),		13);
					typeCodes.Add(String.Intern("System.UInt16"),	14);
					typeCodes.Add(String.Intern("System.UInt32"),	15);
					typeCodes.Add(String.Intern("System.UInt64"),	16);
					typeCodes.Add(String.Intern("System.Object"),	17);
					
					CacheStore.ObjectCache	= typeCodes;
				}
				
				DbType dbtype = DbType.Object;
				
				// A null type name or a name missing from the table gives Object, for example
				// "System.TimeSpan"; "System.Byte[]" gives 9 and so Binary, and "System.Char"
				// gives StringFixedLength.
				object index = ( this._Type == null ) ? null : CacheStore.ObjectCache[ this._Type ];
				if( index == null )
				{
					return dbtype;
				}
				
				switch((int)index)
				{
					case 0:		// "System.Int64":
						dbtype	= DbType.Int64;
						break;
					
					case 1:		// "System.Boolean":
						dbtype	= DbType.Boolean;
						break;
					
					case 2:		// "System.Int16":
						dbtype	= DbType.Int16;
						break;
					
					case 3:		// "System.Int32":
						dbtype	= DbType.Int32;
						break;
					
					case 4:		// "System.Single":
						dbtype	= DbType.Single;
						break;
					
					case 5:		// "System.Double":
						dbtype	= DbType.Double;
						break;
					
					case 6:		// "System.Decimal":
						dbtype	= DbType.Decimal;
						break;
					
					case 7:		// "System.DateTime":
						dbtype	= DbType.DateTime;
						break;
					
					case 8:		// "System.Guid":
						dbtype	= DbType.Guid;
						break;
					
					case 9:		// "System.Byte[]":
						dbtype	= DbType.Binary;
						break;
					
					case 10:	// "System.Byte":
						dbtype	= DbType.Byte;
						break;
					
					case 11:	// "System.String":
						dbtype	= DbType.String;
						break;
					
					case 12:	// "System.Char":
						dbtype	= DbType.StringFixedLength;
						break;
					
					case 13:	// "System.SByte":
						dbtype	= DbType.SByte;
						break;
					
					case 14:	// "System.UInt16":
						dbtype	= DbType.UInt16;
						break;
					
					case 15:	// "System.UInt32":
						dbtype	= DbType.UInt32;
						break;
					
					case 16:	// "System.UInt64":
						dbtype	= DbType.UInt64;
						break;
					
					case 17:	// "System.Object":
						dbtype	= DbType.Object;
						break;
					
					default:
						dbtype = DbType.Object;
						break;
				}
				
				return dbtype;
			}
		}


		internal int InternalSize
		{
			set
			{
				this._Size	= value;
			}
		}


		public int Size
		{
			get
			{
				return this._Size;
			}
		}


		internal short InternalPrecision
		{
			set
			{
				this._Prec	= value;
			}
		}


		public short Precision
		{
			get
			{
				return this._Prec;
			}
		}


		internal short InternalScale
		{
			set
			{
				this._Scale	= value;
			}
		}


		/// <summary>
		/// Decimal places.
		/// </summary>
		public short Scale
		{
			get
			{
				return this._Scale;
			}
		}


		internal bool InternalAllowDBNull
		{
			set
			{
				this._Allow	= value;
			}
		}


		/// <summary>
		/// If true, the column allows nulls.
		/// </summary>
		public bool AllowDBNull
		{
			get
			{
				return this._Allow;
			}
		}


		internal bool InternalUnique
		{
			set
			{
				this._Uniq	= value;
			}
		}


		/// <summary>
		/// If true, the column values are unique.
		/// </summary>
		public bool Unique
		{
			get
			{
				return this._Uniq;
			}
		}


		internal bool InternalKey
		{
			set
			{
				this._Key	= value;
			}
		}


		public bool Key
		{
			get
			{
				return this._Key;
			}
		}


		internal bool InternalAutoIncrement
		{
			set
			{
				this._Auto	= value;
			}
		}


		public bool AutoIncrement
		{
			get
			{
				return this._Auto;
			}
		}


		internal bool InternalReadOnly
		{
			set
			{
				this._Read	= value;
			}
		}


		public bool ReadOnly
		{
			get
			{
				return this._Read;
			}
		}


		internal bool InternalLargeObject
		{
			set
			{
				this._LObj	= value;
			}
		}


		public bool LargeObject
		{
			get
			{
				return this._LObj;
			}
		}


		public string DefaultValue
		{
			get
			{
				return this._DefValue;
			}
			set
			{
				this._DefValue	= value;
			}
		}


		/// <summary>
		/// Size, precision and scale start at -1 and the ordinal at -1 until a load or an internal
		/// setter fills them in; the default value stays null until AddRow sets it to "" or
		/// LoadFromXml reads it.
		/// </summary>
		internal ColumnMap(string name, TableMap tableMap)
		{
			this._Name		= name;
			this._Table		= tableMap;
			this._Incr		= -1;
			this._Cap		= "";
			this._Type		= "";
			this._Size		= -1;
			this._Prec		= -1;
			this._Scale		= -1;
			this._Allow		= false;
			this._Uniq		= false;
			this._Key		= false;
			this._Auto		= false;
			this._Read		= false;
			this._LObj		= false;
			this._DefValue	= null;
		}


		/// <summary>
		/// The copy gets the name and table through the constructor and every other field except
		/// the ordinal, which stays at -1 in the clone.
		/// </summary>
		public Object Clone()
		{
			ColumnMap t = new ColumnMap(this._Name, this._Table);
			
			t.InternalAllowDBNull	= this._Allow;
			t.Caption				= this._Cap;
			t.InternalAutoIncrement	= this._Auto;
			t.InternalDataType		= this._Type;
			t.DefaultValue			= this._DefValue;
			t.InternalKey			= this._Key;
			t.InternalLargeObject	= this._LObj;
			t.InternalPrecision		= this._Prec;
			t.InternalReadOnly		= this._Read;
			t.InternalScale			= this._Scale;
			t.InternalSize			= this._Size;
			t.InternalUnique		= this._Uniq;
			return t;
		}


		/// <summary>
		/// Each schema field is read in its own try block, so a missing, DBNull or wrongly typed
		/// value only affects that field. It pushes the exception text and a localized message,
		/// then uses a fallback: true for AllowDBNull, false for the other flags, 4 for size, 10
		/// for precision, 0 for scale, "" for the caption and System.Int32 for the type.
		/// </summary>
		internal void AddRow(DataRow row)
		{
			try{
				this._Allow	= (bool)row[ _C_Allow ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetBooleanFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Allow	= true;
			}
			try{
				this._Auto	= (bool)row[ _C_Auto ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetBooleanFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Auto	= false;
			}
			try{
				this._Key	= (bool)row[ _C_Key ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetBooleanFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Key	= false;
			}
			try{
				this._Uniq	= (bool)row[ _C_Uniq ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetBooleanFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Uniq	= false;
			}
			try{
				this._Read	= (bool)row[ _C_Read ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetBooleanFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Read	= false;
			}
			try{
				this._Size	= (int)row[ _C_Size ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetIntegerFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Size	= 4;
			}
			try{
				// Unboxing to short needs the stored value to be exactly a boxed Int16; a boxed
				// Int32 or a DBNull throws here and leads to the fallback of 10.
				this._Prec	= (short)row[ _C_Prec ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetSmallIntFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Prec	= 10;
			}
			try{
				this._Scale	= (short)row[ _C_Scale ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetSmallIntFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Scale	= 0;
			}
			try{
				this._Cap	= (string)row[ _C_Name ];
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetStringFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Cap	= "";
			}
			try{
				this._Type	= ((System.Type)row[ _C_Type ]).FullName;
			}catch(Exception x){
				PersistenceBroker.PushMessage(x.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("AdGetFieldTypeFailureException", System.Globalization.CultureInfo.CurrentCulture));
				this._Type	= typeof(int).FullName;
			}
			
			// The caption falls back to the name before the name falls back to the caption. With
			// name "" and ColumnName "Id", both end up as "Id"; if both are empty, both stay
			// empty.
			if( this._Cap == "" )
			{
				this._Cap	= this._Name;
			}
			
			// Rows loaded from a schema always get "" as the default value, replacing the
			// constructor's null.
			this._DefValue	= "";
			// A precision or scale read as 255 is stored as 0.
			if( this._Prec == 255 )
			{
				this._Prec	= 0;
			}
			
			if( this._Scale == 255 ){
				this._Scale	= 0;
			}
			
			if( this._Size >=  MAX_LENGTH ){
				this._LObj	= true;
			}else{
				this._LObj	= false;
			}
			
			if( this._Name == "" )
			{
				this._Name	= this._Cap;
			}
		}
		
		
		/// <summary>
		/// Only an element whose name equals COL_NAME is read; any other node is ignored. The name
		/// attribute is not read, so the name and ordinal keep their current values.
		/// </summary>
		internal void LoadFromXml(XmlNode xml)
		{
			try{
				// Attributes are read in this order, and the first missing attribute (a null
				// lookup) or unparsable value stops the load. Fields set before it keep their new
				// values, and later ones keep their old values.
				if( xml.Name != COL_NAME ) return;				
				// bool.Parse accepts the "True" and "False" text that bool.ToString writes in
				// SaveIntoXml, so saved values read back unchanged.
				this._Allow		= bool.Parse( xml.Attributes[ _A_Allow ].Value);
				this._Auto		= bool.Parse( xml.Attributes[ _A_Auto ].Value);
				this._Key		= bool.Parse( xml.Attributes[ _A_Key ].Value);
				this._Uniq		= bool.Parse( xml.Attributes[ _A_Uniq ].Value);
				this._Read		= bool.Parse( xml.Attributes[ _A_Read ].Value);
				this._LObj		= bool.Parse( xml.Attributes[ _A_LObj ].Value);
				this._Cap 		= xml.Attributes[ _A_Cap ].Value;
				this._Type		= xml.Attributes[ _A_Type ].Value;
				this._DefValue	= xml.Attributes[ _A_Default ].Value;
				this._Prec		= short.Parse( xml.Attributes[ _A_Prec ].Value);
				this._Scale		= short.Parse( xml.Attributes[ _A_Scale ].Value);
				this._Size		= int.Parse( xml.Attributes[ _A_Size ].Value);
			}catch(Exception t){
				PersistenceBroker.PushMessage(t.Message);
				PersistenceBroker.PushMessage(PersistenceBroker.Resources.GetString("ChangeTypeFailureException", System.Globalization.CultureInfo.CurrentCulture));
			}
		}


		/// <summary>
		/// The element is created but not appended; the caller must insert it into the document. A
		/// null document returns null.
		/// </summary>
		internal XmlElement SaveIntoXml(XmlDocument xml)
		{
			if( xml == null ) return null;
			XmlElement item = xml.CreateElement(COL_NAME);
			item.SetAttribute( _A_Name, this._Name );
			item.SetAttribute( _A_Cap, this._Cap );
			item.SetAttribute( _A_Type, this._Type );
			item.SetAttribute( _A_Size, this._Size.ToString() );
			item.SetAttribute( _A_Prec, this._Prec.ToString() );
			item.SetAttribute( _A_Scale, this._Scale.ToString() );
			item.SetAttribute( _A_Auto, this._Auto.ToString() );
			item.SetAttribute( _A_Allow, this._Allow.ToString() );
			item.SetAttribute( _A_Uniq, this._Uniq.ToString() );
			item.SetAttribute( _A_Key, this._Key.ToString() );
			item.SetAttribute( _A_Read, this._Read.ToString() );
			item.SetAttribute( _A_LObj, this._LObj.ToString() );
			// A null default value is written as "", so after a save and reload the column has ""
			// rather than null.
			item.SetAttribute( _A_Default, ( this._DefValue == null ) ? "" : this._DefValue );
			return item;
		}


		/// <summary>
		/// Copies every descriptive field from the source but keeps this column's own name, table
		/// and ordinal, unlike Clone, which creates a new instance.
		/// </summary>
		internal void LoadFromClone(ColumnMap col)
		{
			this._Allow		= col.AllowDBNull;
			this._Auto		= col.AutoIncrement;
			this._Cap		= col.Caption;
			this._Type		= col.DataType;
			this._DefValue	= col.DefaultValue;
			this._Key		= col.Key;
			this._LObj		= col.LargeObject;
			this._Prec		= col.Precision;
			this._Read		= col.ReadOnly;
			this._Scale		= col.Scale;
			this._Size		= col.Size;
			this._Uniq		= col.Unique;
		}


		private void Dispose(bool disposing)
		{
		}


		// The Finalize method
		~ColumnMap()
		{
			Dispose(false);
		}


		/// <summary>
		/// Passing true and then calling SuppressFinalize follows the standard dispose pattern, so
		/// the finalizer does not run again after an explicit Dispose.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			
			// Take yourself off of the Finalization queue  
			GC.SuppressFinalize(this);
		}
	}
}
