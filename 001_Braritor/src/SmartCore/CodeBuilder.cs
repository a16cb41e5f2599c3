/*
 * Compiles source text into an assembly at run time through the CodeDOM providers for C#, J# and
 * VB. CompilerOptions carries the language, the output name, the in-memory flag and the reference
 * paths. RuntimeCompiler, a process-wide singleton, turns these into CompilerParameters, compiles,
 * and returns the assembly or null. It keeps the reference paths of the latest compile, so its
 * AssemblyResolve handler can load those files when the runtime cannot find them.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using Microsoft.VJSharp;
using System.CodeDom.Compiler;
using System.Collections.Specialized;

namespace Braritor.SmartCore {
	/// <summary>
	/// 编译内核类型
	/// </summary>
	public enum CompilerKind
	{
		CSharp = 0,
		JSharp = 1,
		VB     = 2,
	}

	/// <summary>
	/// CompilerOptions 的摘要说明。
	/// </summary>
	public class CompilerOptions : MarshalByRefObject
	{
		private string     assemblyName  = "";
		private bool       inMemory      = true;
		private CompilerKind kind        = CompilerKind.CSharp;
		private StringCollection referencedAssemblies  = new StringCollection();

		public CompilerOptions() {
		}

		/// <summary>
		/// 设置编译生成的程序集名称
		/// </summary>
		public string AssemblyName {
			set { this.assemblyName = value; }
			get { return this.assemblyName; }
		}

		/// <summary>
		/// 设置编译内核类型
		/// </summary>
		public CompilerKind Kind {
			set { this.kind = value; }
			get { return this.kind; }
		}

		/// <summary>
		/// 设置编译是否在内存中执行
		/// </summary>
		public bool InMemory {
			set { this.inMemory = value; }
			get { return this.inMemory; }
		}

		/// <summary>
		/// 设置具体执行环境中需要额外引用的程序集名称(include full path)
		/// </summary>
		public StringCollection ReferencedAssemblies {
			// The collection is filled in place. Each entry is passed unchanged as a compiler
			// reference and is also searched by the assembly resolver.
			get { return this.referencedAssemblies; }
		}
	}

	/// <summary>
	/// RuntimeCompiler 的摘要说明。
	/// </summary>
	public class RuntimeCompiler : MarshalByRefObject
	{
		static RuntimeCompiler Instance = null;
		/// <summary>
		/// Reference paths of the most recent CompilerAssembly call, read by HandleAssemblyResolve
		/// and replaced on every compile.
		/// </summary>
		private string[] dllPaths  = null;

		static RuntimeCompiler()
		{
			if (null==Instance) {Instance = new RuntimeCompiler();}
		}

		public static RuntimeCompiler Compiler
		{
			get {return Instance;}
		}

		private RuntimeCompiler()
		{
			// The handler is attached once, when the static constructor builds the singleton.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(HandleAssemblyResolve);
		}
		
		/// <summary>
		/// Matches by substring: C:\lib\Foo.dll becomes FOO, and a request for "Foo,
		/// Culture=neutral" contains FOO, so that file is loaded. The first matching path wins.
		/// Returning null lets resolution fail as usual.
		/// </summary>
		private Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args) {
			Assembly assembly = null;

			if (dllPaths!=null) {
				foreach(string dllPath in dllPaths) {
					string dllName = Path.GetFileNameWithoutExtension(dllPath).ToUpper();
					string assemblyName = args.Name.ToUpper();					

					if (assemblyName.IndexOf(dllName)>=0) {
						assembly = Assembly.LoadFrom(dllPath);
						break;
					}
				}
			}

			return assembly;
		}

		public Assembly CompilerAssemblyFromFile(CompilerOptions options, string fileName) {
			string  sourceCode  = "";
			StreamReader sr = null;
			try {				
				sr = new StreamReader(fileName);
				sourceCode = sr.ReadToEnd();
				sr.Close();
			}
			catch {
				if (sr!=null) {sr.Close();}
				// A file that cannot be read gives null source, which CompilerAssembly turns into
				// a null result.
				sourceCode = null;
			}
			return CompilerAssembly(options, sourceCode);
		}

		public Assembly CompilerAssembly(CompilerOptions options, string sourceCode) {
			if (options==null || sourceCode==null) {return null;}

			ICodeCompiler codeCompiler = CreateICodeCompiler(options.Kind);

			if (codeCompiler==null) {return null;}

			CompilerParameters cp = new CompilerParameters();

			cp.GenerateExecutable  = false;
			cp.IncludeDebugInformation = false;

			// The copy is shared with the resolver, so the compiled code can load these references
			// by their file paths.
			if (options.ReferencedAssemblies.Count>0) {
				dllPaths = new String[options.ReferencedAssemblies.Count];

				options.ReferencedAssemblies.CopyTo(dllPaths, 0);

				cp.ReferencedAssemblies.AddRange(dllPaths);
			}
			else {
				dllPaths = null;
			}

			// For J# the references are also added as explicit /r: switches. Every switch ends
			// with a space, so the trailing one is cut: one reference gives '... /d:DEBUG=false
			// /r:"a.dll"'.
			if (options.Kind==CompilerKind.JSharp) {
				cp.CompilerOptions = "/nowarn /noconfig /fast- /d:DEBUG=false ";
				foreach(string referencedAssembly in cp.ReferencedAssemblies) {
					cp.CompilerOptions += "/r:\""+referencedAssembly+"\" ";
				}
				cp.CompilerOptions = cp.CompilerOptions.Remove(cp.CompilerOptions.Length-1, 1);
			}

			// 对assembly: 写入何处; 不对assembly:写入内存
			cp.GenerateInMemory  = options.InMemory;
            cp.OutputAssembly = options.AssemblyName;

			CompilerResults cr = codeCompiler.CompileAssemblyFromSource(cp, sourceCode);

			// Warnings are entries of Errors too, so a compile with only warnings also returns
			// null and is logged.
			if (cr.Errors.Count==0) {
				return cr.CompiledAssembly;
			}
			else {
				// Entries are appended to compiler.log in the application base directory. Each
				// entry takes two lines: time, severity and position on the first, number and text
				// on the second.
				string logPath = AppDomain.CurrentDomain.BaseDirectory+@"compiler.log";
				StreamWriter logFile = new StreamWriter(logPath, true);

				foreach (CompilerError compilerError in cr.Errors) {
					logFile.Write("//"+DateTime.Now+"\t");
					logFile.Write(compilerError.IsWarning ? "warn" : "error");
					logFile.Write("(");
					logFile.Write(compilerError.FileName);
					logFile.Write(",");
					logFile.Write(compilerError.Line);
					logFile.Write(",");
					logFile.Write(compilerError.Column);
					logFile.WriteLine(")");
					logFile.Write(",");
					logFile.Write(compilerError.ErrorNumber);
					logFile.Write(": ");
					logFile.Write(compilerError.ErrorText);
					logFile.WriteLine("");
				}

				logFile.Flush();
				logFile.Close();
			}

			return null;
		}

		private ICodeCompiler CreateICodeCompiler(CompilerKind kind) {
			CodeDomProvider codeProvider = null;

			switch(kind) {
				case CompilerKind.VB     : codeProvider = new Microsoft.VisualBasic.VBCodeProvider(); break;
				case CompilerKind.CSharp : codeProvider = new Microsoft.CSharp.CSharpCodeProvider(); break;
				case CompilerKind.JSharp : codeProvider = new Microsoft.VJSharp.VJSharpCodeProvider();break;
			}

			// Kinds outside the three listed get no provider and so return null.
			if (codeProvider==null) {return null;}
			
			return codeProvider.CreateCompiler();
		}

	}
}
