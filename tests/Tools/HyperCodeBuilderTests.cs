using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Braritor.HyperDAL;
using Braritor.HyperDAL.Tools;
using Braritor.Tests.HyperDAL;
using Xunit;

namespace Braritor.Tests.Tools
{
	public class HyperCodeBuilderTests
	{
		static HyperCodeBuilder Builder(List<string> messages)
		{
			// The form is made without running its constructor, so no window or controls exist;
			// the builder only needs its _license field.
			frmCodeBuilder form = (frmCodeBuilder)FormatterServices.GetUninitializedObject(typeof(frmCodeBuilder));
			Behind.Set(form, "_license", Behind.License());
			HyperCodeBuilder builder = new HyperCodeBuilder(form);
			// Empty messages are dropped so the expected list holds only reported steps.
			builder.NotifyMessage += (sender, e) => { if (!string.IsNullOrEmpty(e.Message)) messages.Add(e.Message); };
			return builder;
		}

		static DatabaseMap SampleMap()
		{
			DatabaseMap map = DatabaseMap.CreateDatabaseMap("Sample");
			map.AddTableMap(new TableMap("Products", map));
			map.AddTableMap(new TableMap("Customers", map));
			return map;
		}

		[Fact]
		public void BuildClearsTheOutputAndReportsTranslationAndProjectSteps()
		{
			string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			// A folder and a file left in the output show that Build empties it before generating.
			Directory.CreateDirectory(Path.Combine(output, "old"));
			File.WriteAllText(Path.Combine(output, "old.cs"), "");
			var messages = new List<string>();
			HyperCodeBuilder builder = Builder(messages);
			builder.DatabaseMap = SampleMap();
			builder.Location = output;
			builder.Name = "Sample";
			builder.Namespace = "Sample.Data";
			builder.Templet = "Basic";

			builder.Build();

			Assert.True(Directory.Exists(output));
			Assert.Empty(Directory.GetFileSystemEntries(output));
			// The template folder's path is a hidden string: the builder looks for the template set beside
			// the program rather than under Templets/Source, finds none, and the project's template path
			// is hidden too, so the Visual Studio stand-in cannot copy it.
			Assert.Equal(new[]
			{
				"Generating source code...",
				"The output folder is ready.",
				"No templates were found.",
				"The templates could not be translated.",
				"Creating the project...",
				"The project could not be made.",
				"Source code generated.",
			}, messages);
		}

		[Fact]
		public void BuildWithoutAMapReportsItsError()
		{
			var messages = new List<string>();
			// No DatabaseMap is set, so the error is the only message.
			Builder(messages).Build();
			Assert.Equal(new[] { "The source code could not be generated." }, messages);
		}
	}
}
