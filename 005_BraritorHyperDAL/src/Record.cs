/*
 * Holds the field values of one row of a mapped table and tracks whether that row is new, changed
 * or clean. The record's state is derived from its fields: UpdateState takes the highest numeric
 * field state, and every setter, load and reset calls it last. Loading from a reader or row marks
 * the touched fields OldClean. An optional caption list limits which fields are read. Clone builds
 * fresh fields from the table's column maps and copies both the current and original values.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace Braritor.HyperDAL
{
	internal class Record : MarshalByRefObject , ICloneable, IDisposable
	{
		private TrackedState _recordIdentity = TrackedState.New;
		private TableMap  _tableMap;
		private FieldValueCollection _columns;

		internal Record (TableMap tableMap)
		{
			_tableMap = tableMap;
			_columns = new FieldValueCollection();
			// The column collection starts empty; fields are added through Columns.AddField, as
			// Clone does.
			_recordIdentity = TrackedState.New;
		}

		//获得实体的属性列表
		internal TableMap Table
		{
			get{ return _tableMap;}
		}

		//获得实体是否含有大对象
		internal bool HasLargeObjects
		{
			get{ return _tableMap.HasLargeObject;}
		}

		//获得实体名称
		internal string TableName
		{
			get { return _tableMap.MarkName;}
		}

		internal TrackedState State
		{
			get{return _recordIdentity;}
			set
			{
				// The dirty states cannot be set directly; they only arise from field changes
				// picked up by UpdateState.
				if(value == TrackedState.NewDirty || value == TrackedState.OldDirty)
					return;

				EntityState state;
				// The state is converted by its integer value, so TrackedState and EntityState
				// must share numbering.
				state = (EntityState)Enum.ToObject(typeof(EntityState), (int)value);

				foreach(FieldValue attribute in _columns)
				{
					attribute.State = state;
				}
				
				UpdateState();
			}
		}

		//当属性索引时，通过此函数，存取相应的值
		[IndexerName("_")]
		internal object this[int index]
		{
			get {return _columns[index].Value;}
			set 
			{
				_columns[index].Value = value;
				UpdateState();
			}
		}

		//当属性名称索引时，通过此函数，存取相应的值
		[IndexerName("_")]
		internal object this[string name]
		{
			get { return _columns[name].Value;}
			set
			{
				_columns[name].Value = value;
				UpdateState();
			}
		}

		//获得属性家族
		internal FieldValueCollection Columns
		{
			get{ return _columns;}
		}

		public Object Clone()
		{
			Record newRecord = new Record(_tableMap);

			// The loop reads `_columns[i]` by column-map index, so the fields must be in the same
			// order and count as ColumnMaps.
			for(int i=0;i<_tableMap.ColumnMaps.Count;i++)
			{
				FieldValue attr = new FieldValue(newRecord, _tableMap.ColumnMaps[i]);
				attr.Value = _columns[i].Value;
				attr.OriginalValue = _columns[i].OriginalValue;

				newRecord.Columns.AddField(attr);
			}
			newRecord.UpdateState();

			return newRecord;
		}

		/// <summary>
		/// Populate the instance attribute values from a DataReader 
		/// </summary>
		internal void LoadFromReader( IDataReader reader )
		{
			for(int i=0; i<_columns.Count; i++)
			{
				_columns[i].ReadFromDataReader(reader);
				_columns[i].State = EntityState.OldClean;
			}
			UpdateState();
		}

		/// <summary>
		/// 根据列表读取属性
		/// </summary>
		internal void LoadFromReader( IDataReader reader, StringCollection orgAttrList)
		{
			// A null or empty list means every field is loaded.
			if(orgAttrList == null || orgAttrList.Count == 0)
			{
				LoadFromReader(reader);
				return;
			}

			for(int i=0;i<_columns.Count;i++)
			{
				// Fields not in the list keep their old value and state, so the record can stay
				// dirty after the load.
				if(!orgAttrList.Contains(_columns[i].Caption))
					continue;

				_columns[i].ReadFromDataReader(reader);
				_columns[i].State = EntityState.OldClean;
			}

			UpdateState();
		}
		/// <summary>
		/// Populate the instance attribute values from a DataRow 
		/// </summary>
		internal void ResetFromRow( DataRow row )
		{
			foreach(FieldValue attribute in _columns)
			{
				// A null row clears each value but still marks the field OldClean.
				if(row!=null)
					attribute.ReadFromDataRow(row);
				else
					attribute.Value = null;

				attribute.State = EntityState.OldClean;
			}

			UpdateState();
		}

		internal void ResetFromRow( DataRow row, StringCollection orgAttrList)
		{
			if (orgAttrList==null || orgAttrList.Count == 0)
			{
				ResetFromRow(row);
				return;
			}

			foreach(FieldValue attribute in _columns)
			{
				if(!orgAttrList.Contains(attribute.Caption))
					continue;

				if(row!=null)
					attribute.ReadFromDataRow(row);
				else
					attribute.Value = null;

				attribute.State = EntityState.OldClean;
			}

			UpdateState();
		}

		//根据当前各个属性的状态确定此记录的状态
		internal void UpdateState()
		{
			// With no fields the record state becomes the enum value 0; with field states 1, 3 and
			// 2 it becomes 3.
			int greatestIdentity = 0;
			int identity = 0;

			foreach(FieldValue attribute in _columns)
			{
				identity = (int)attribute.State;

				if(identity > greatestIdentity)
					greatestIdentity = identity;
			}

			// it's okay to cast because we control the int enum values
			_recordIdentity = (TrackedState)Enum.ToObject(typeof(TrackedState), greatestIdentity);

		}

		/// <summary>
		/// No resources are held, so disposing only stops the finalizer from running.
		/// </summary>
		private void Dispose(bool disposing)
		{
		}
		//析构函数
		~Record()
		{
			Dispose(false);
		}
		//释放
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

	}
}
