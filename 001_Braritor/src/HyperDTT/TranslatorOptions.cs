/*
 * Settings passed to TextTranslatorMgr, whose path resolution uses WorkPath and OutputPath as the
 * base directories for input and output files. Domain and Input expose live hashtables that
 * callers fill in place. SaveSource is a plain flag.
 */
using System;
using System.Collections;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// 翻译选项
	/// </summary>
	public class TranslatorOptions : MarshalByRefObject
	{
		private bool      saveSource = false;
		private string    workPath   = "";
		private string    outputPath = "";
		private Hashtable domain     = new Hashtable();
		private Hashtable input      = new Hashtable();

		public TranslatorOptions()
		{
		}

		public bool SaveSource {
			get { return saveSource; }
			set { saveSource = value; }
		}

		public string WorkPath {
			get { return workPath; }
			set { workPath = value; }
		}

		public string OutputPath {
			get { return outputPath; }
			set { outputPath = value; }
		}

		public Hashtable Domain {
			get { return domain; }
		}

		public Hashtable Input {
			get { return input; }
		}
	}
}
