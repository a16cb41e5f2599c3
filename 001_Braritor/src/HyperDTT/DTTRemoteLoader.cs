/*
 * Loads or compiles the assembly behind a DocumentProxy and creates TextTranslatorBase instances
 * from the type it names. InitAssembly must run first: it either loads a prebuilt assembly or
 * compiles the proxy's source into a DLL whose name carries a hash of that source, so the same
 * source reuses the cached file. CreateTranslator then instantiates the type, and ResolveAssembly,
 * hooked by the base class, serves references from the list used at compile time.
 */
using System;
using System.IO;
using System.Reflection;

using Braritor.SmartCore;

namespace Braritor.HyperDTT
{
	/// <summary>
	/// DTTRemoteLoader 代码执行器(用于.net反射).
	/// </summary>
	public class DTTRemoteLoader :SmartRemoteLoader
	{
		private System.Type    _type		= null;
		private System.Reflection.Assembly	_assembly	= null;
		private string[]	  _refList	= null;

		public DTTRemoteLoader()
		{
		}

		public void InitAssembly(DocumentProxy proxy)
		{
			string dllFile="";	
			// The hash is written in hex into the DLL name, e.g. a hash of 255 adds "ff".
			int hashCode=proxy.SourceText.GetHashCode();
					
			try
			{
				if(proxy.Kind==DocumentKind.Assembly)
				{
					dllFile=TextTranslatorMgr.GetFullName("",proxy.FileName);
					_assembly=Assembly.LoadFrom(dllFile);
				}
				else
				{
					dllFile=proxy.Name+this.GetType().Name+hashCode.ToString("x")+".dll";
					
					dllFile=TextTranslatorMgr.GetFullName("",dllFile);
					TextTranslatorMgr.CreateDirectory(dllFile);

					if(!File.Exists(dllFile))
					{
						RuntimeCompiler	compiler =RuntimeCompiler.Compiler;
						CompilerOptions	options  =new CompilerOptions();

						options.AssemblyName	=dllFile;
						options.InMemory		=false;
						options.Kind			=proxy.Language;

						if(proxy.References.Count>0)
						{
							_refList=new string[proxy.References.Count+1];
							proxy.References.CopyTo(_refList,0);
						}
						else
						{
							_refList=new string[1];
						}

						// The reference list always ends with this loader's own assembly, so
						// compiled code can use its types.
						_refList[proxy.References.Count]=this.GetType().Assembly.Location;
						options.ReferencedAssemblies.AddRange(_refList);
						
						_assembly=compiler.CompilerAssembly(options,proxy.SourceText);
					}
					else
					{
						_assembly=Assembly.LoadFrom(dllFile);
					}
				}
				
				if(_assembly!=null)
					_type=_assembly.GetType(proxy.TypeName,false,false);
				else
					_type=null;
			}
			catch
			{
			}
		}

		public TextTranslatorBase CreateTranslator()
		{
			TextTranslatorBase result=null;

			if(_type!=null)
			{
				try
				{
					// Null when the type does not derive from TextTranslatorBase or its
					// constructor throws.
					result=Activator.CreateInstance(_type) as TextTranslatorBase;
				}
				catch
				{
					result=null;
				}
			}
			return result;
		}

		protected override System.Reflection.Assembly ResolveAssembly(string name)
		{
			System.Reflection.Assembly result=null;
			
			if(_refList!=null)
			{
				string	refName;
				
				foreach(string fileName in _refList)
				{
					refName=Path.GetFileNameWithoutExtension(fileName).ToUpper();

					// Matches when the uppercased file name without extension occurs anywhere in
					// the requested name; the first match wins.
					if(name.ToUpper().IndexOf(refName)>=0)
					{
						result=Assembly.LoadFrom(fileName);
						break;
					}
				}
			}

			return result;
		}
	}
}
