/*
 * Pairs a file path with the text encoding FieldValue uses to move a "SmartGuid" large-object
 * column into or out of that file. Omitted arguments default to a null path and Encoding.Default.
 */
using System;
using System.Text;

namespace Braritor.HyperDAL
{
	public class LargeTextMap : MarshalByRefObject
	{
		public LargeTextMap()
			: this( null, Encoding.Default )
		{
		}
		public LargeTextMap( string fileName )
			: this( fileName, Encoding.Default )
		{
		}

		public LargeTextMap( string fileName, Encoding encoding )
		{
			_fileName = fileName;
			_encoding = encoding;
		}

		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		public Encoding Encoding
		{
			get { return _encoding; }
			set { _encoding = value; }
		}

		string _fileName;
		Encoding _encoding;
	}
}
