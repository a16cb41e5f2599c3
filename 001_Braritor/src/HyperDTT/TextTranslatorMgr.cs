/*
 * Process-wide entry point that translates templates from a file or a string through one shared
 * TemplateTranslator. Source files are resolved against TranslatorOptions.WorkPath and output
 * files against OutputPath. The writing overloads translate first, then create the target
 * directory, then write the text as bytes.
 */
using System;
using System.IO;
using System.Text;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// 文本翻译管理器
	/// </summary>
	public class TextTranslatorMgr : MarshalByRefObject
	{
		/// <summary>
		/// Created once by the static constructor and exposed through Translator.
		/// </summary>
		private static TextTranslatorMgr instance = null;
		private TemplateTranslator translator;

		static TextTranslatorMgr()
		{
			if (null == instance) { instance = new TextTranslatorMgr(); }
		}

		public static TextTranslatorMgr Translator {
			get { return instance; }
		}

		/// <summary>
		/// Returns an absolute path for fileName, or an empty string when fileName is empty or any
		/// step throws.
		/// </summary>
		public static string GetFullName(string dirName, string fileName)
		{
			string prefix   = "";
			string path     = "";
			string basePath = "";
			string dirPath  = "";

			if (fileName == "") { return ""; }

			path = fileName;

			try {
				basePath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
				if (basePath == null) {
					basePath = AppDomain.CurrentDomain.BaseDirectory;
				}
				else {
					basePath += "";
				}

				if (dirName != "") {
					dirPath = Path.GetDirectoryName(dirName);
					if (dirPath == null) {
						dirPath = dirName;
					}
					else {
						dirPath += "";
					}
				}

				if (!Path.IsPathRooted(path)) {
					prefix = dirPath != "" ? dirPath : basePath;

					if (path.StartsWith("")) {
						prefix = path.Replace("", basePath);
						if (prefix != path) { path = prefix; }

						prefix = path.Replace("", dirPath);
						if (prefix != path) { path = prefix; }
					}
					else {
						path = prefix + path;
					}
				}

				path = Path.GetFullPath(path);
				return path;
			}
			catch {
				return "";
			}
		}

		/// <summary>
		/// Creates the parent directory of fileName when it is missing. Any failure is swallowed,
		/// so a later File.Open on that path throws instead.
		/// </summary>
		public static void CreateDirectory(string fileName)
		{
			try {
				string dirName = Path.GetDirectoryName(fileName);
				if (!Directory.Exists(dirName)) {
					Directory.CreateDirectory(dirName);
				}
			}
			catch {
			}
		}

		private TextTranslatorMgr()
		{
			// This one translator instance is reused for every call on the manager.
			translator = SourceSegment.Create(NodeKind.Document, "") as TemplateTranslator;
		}

		public bool TranslateFromFile(TranslatorOptions options, string fileName, string outFileName)
		{
			try {
				string fullName = GetFullName(options.OutputPath, outFileName);
				string text = TranslateFromFile(options, fileName);

				// An empty translation counts as failure, so no output file is created.
				if (text == "") { return false; }

				CreateDirectory(fullName);

				// FileMode.Create truncates an existing file. Write(byte[]) emits the bytes
				// encoded with the system default code page unchanged, so the writer's ASCII
				// encoding has no effect on them.
				BinaryWriter writer = new BinaryWriter(File.Open(fullName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				writer.Write(Encoding.Default.GetBytes(text));
				writer.Flush();
				writer.Close();
				return true;
			}
			catch {
				return false;
			}
		}

		public string TranslateFromFile(TranslatorOptions options, string fileName)
		{
			// The template file is located relative to WorkPath before translation.
			string fullName = GetFullName(options.WorkPath, fileName);
			return translator.TranslateFile(options, fullName);
		}

		public bool TranslateFromString(TranslatorOptions options, string transScript, string outFileName)
		{
			try {
				string fullName = GetFullName(options.OutputPath, outFileName);
				string text = TranslateFromString(options, transScript);

				if (text == "") { return false; }

				CreateDirectory(fullName);

				BinaryWriter writer = new BinaryWriter(File.Open(fullName, FileMode.Create, FileAccess.Write), Encoding.ASCII);
				writer.Write(Encoding.Default.GetBytes(text));
				writer.Flush();
				writer.Close();
				return true;
			}
			catch {
				return false;
			}
		}

		public string TranslateFromString(TranslatorOptions options, string transScript)
		{
			return translator.TranslateText(options, transScript);
		}
	}
}
