/*
 * Base for translators: a subclass implements Translate, reads the values stored through SetDomain
 * and SetInput, and writes its text to DTTOutput. TranslateText gives each run a new writer and
 * returns what was written.
 */
using System;
using System.Collections;
using System.IO;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// 文本翻译器基类
	/// </summary>
	public abstract class TextTranslatorBase : MarshalByRefObject
	{
		private Hashtable domain = new Hashtable();
		private Hashtable input  = new Hashtable();
		private StringWriter output;

		protected abstract void Translate();

		protected TextTranslatorBase()
		{
		}

		public void SetDomain(object key, object val)
		{
			domain[key] = val;
		}

		public void SetInput(object key, object val)
		{
			input[key] = val;
		}

		protected Hashtable DTTDomain {
			get { return domain; }
		}

		protected Hashtable DTTInput {
			get { return input; }
		}

		protected StringWriter DTTOutput {
			get { return output; }
		}

		public string TranslateText()
		{
			output = new StringWriter();
			try {
				Translate();
				return output.ToString();
			}
			catch {
				return "";
			}
		}
	}
}
