using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Braritor.HyperDAL.Tools;
using Braritor.Tests.HyperDAL;
using Xunit;

namespace Braritor.Tests.Tools
{
	public class CodeBuilderFormTests
	{
		const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// The form as its constructor leaves it once the licence check has passed.
		/// </summary>
		static frmCodeBuilder Form()
		{
			frmCodeBuilder form = (frmCodeBuilder)FormatterServices.GetUninitializedObject(typeof(frmCodeBuilder));
			typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(form, null);
			Behind.Set(form, "_license", Behind.License());
			typeof(frmCodeBuilder).GetMethod("InitializeComponent", Private).Invoke(form, null);
			HyperCodeBuilder builder = new HyperCodeBuilder(form);
			builder.NotifyMessage += (NotifyEventHandler)Delegate.CreateDelegate(typeof(NotifyEventHandler), form, "NotifyMessage");
			return Behind.Set(form, "_codeBuilder", builder);
		}

		static T Control<T>(frmCodeBuilder form, string name)
		{
			return (T)Behind.Get(form, name);
		}

		[Fact]
		public void BuildRunsOnItsOwnThreadAndShowsTheBuildersMessages()
		{
			frmCodeBuilder form = Form();
			Assert.Equal(new object[] { "C#", "VB.NET" }, new[] { Control<ComboBox>(form, "comboLanguage").Items[0], Control<ComboBox>(form, "comboLanguage").Items[1] });

			typeof(frmCodeBuilder).GetMethod("bnBuild_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
			Thread thread = (Thread)Behind.Get(form, "_thread");
			Assert.NotEqual(Thread.CurrentThread, thread);
			Assert.True(thread.Join(TimeSpan.FromSeconds(30)));

			Assert.Equal("The source code could not be generated.\r\n", Control<TextBox>(form, "textMessage").Text);
			Assert.True(Control<Button>(form, "bnClose").Enabled);
		}

		[Fact]
		public void LoadingAnotherMapFileForgetsTheMapChosenBefore()
		{
			frmCodeBuilder form = Form();
			Behind.Set(form, "_map", Braritor.HyperDAL.DatabaseMap.CreateDatabaseMap("Chosen"));
			Control<TextBox>(form, "textMapFile").Text = Path.Combine(Path.GetTempPath(), "other.dmx");
			typeof(frmCodeBuilder).GetMethod("bnChangeMap_Click", Private).Invoke(form, new object[] { form, EventArgs.Empty });
			Assert.Null(Behind.Get(form, "_map"));
		}

		[Fact]
		public void CloseIsRefusedWhileBuilding()
		{
			frmCodeBuilder form = Form();
			var building = new ManualResetEvent(false);
			Thread thread = new Thread(() => building.WaitOne());
			thread.Start();
			Behind.Set(form, "_thread", thread);
			MethodInfo closing = typeof(frmCodeBuilder).GetMethod("frmCodeBuilder_Closing", Private);

			var args = new CancelEventArgs();
			closing.Invoke(form, new object[] { form, args });
			Assert.True(args.Cancel);

			building.Set();
			thread.Join();
			args = new CancelEventArgs();
			closing.Invoke(form, new object[] { form, args });
			Assert.False(args.Cancel);
		}
	}
}
