// Stand-in for Visual Studio's automation model (EnvDTE), a host this machine lacks. Only the members
// HyperCodeBuilder calls. Interaction.CreateObject("VisualStudio.DTE.7.1") finds DTEClass by its ProgId.
// A project is made by copying its template project file; the rest only keeps what it is told.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace EnvDTE
{
	public interface DTE
	{
		bool SuppressUI { get; set; }
		Solution Solution { get; }
		void Quit();
	}

	[ProgId("VisualStudio.DTE.7.1")]
	public class DTEClass : DTE
	{
		public bool SuppressUI { get; set; }
		public Solution Solution { get; } = new Solution();
		public void Quit()
		{
		}
	}

	public class Solution
	{
		public SolutionBuild SolutionBuild { get; } = new SolutionBuild();
		public string Directory { get; private set; }
		public string Name { get; private set; }
		public string FileName { get; private set; }

		public void Create(string destination, string name)
		{
			Directory = destination;
			Name = name;
		}

		public void SaveAs(string fileName)
		{
			FileName = fileName;
		}

		public Project AddFromTemplate(string fileName, string destination, string projectName, bool exclusive)
		{
			byte[] template = File.ReadAllBytes(fileName);
			System.IO.Directory.CreateDirectory(destination);
			string projectFile = Path.Combine(destination, projectName + Path.GetExtension(fileName));
			File.WriteAllBytes(projectFile, template);
			return new Project(projectName, projectFile);
		}
	}

	public class SolutionBuild
	{
		public object StartupProjects { get; set; }
	}

	public class Project
	{
		internal Project(string name, string fileName)
		{
			UniqueName = name;
			FileName = fileName;
		}

		public string UniqueName { get; }
		public string FileName { get; }
		public object Object { get; } = new VSLangProj.VSProject();
		public ProjectItems ProjectItems { get; } = new ProjectItems();

		public void Save(string fileName)
		{
		}
	}

	public class ProjectItems : List<string>
	{
		public void AddFromFile(string fileName)
		{
			Add(fileName);
		}
	}
}

namespace VSLangProj
{
	public class VSProject
	{
		public References References { get; } = new References();
	}

	public class References : List<string>
	{
	}
}
